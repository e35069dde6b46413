/*
 * Runs one game from underwater and checks the fog and camera mode at the surface, a remote
 * player's name tag, the combined raft mesh and the equipment camera.
 */
using System;
using UnityEngine;
using Xunit;

public class VisualTests : Saved
{
	[Fact]
	public void UnderwaterFogSwitchesAtTheSurfaceNameTagsFaceTheCameraTheRaftIsCombinedAndTheEquipmentCameraShows()
	{
		Play(new InventoryData { positionY = -3 }, Part("Floor", 0, 2), Part("Wall", -6, 0));
		Camera cam = Get<Camera>("Camera");
		Assert.Equal(15, RenderSettings.fogEndDistance);
		// Underwater, fog ends at 15, the camera culls every layer except 4, and the background is
		// a solid color.
		Assert.Equal(~(1 << 4), cam.cullingMask);
		Assert.Equal(CameraClearFlags.SolidColor, cam.clearFlags);
		// The player swims up onto the floor; after that, fog reaches 300, the camera sees all
		// layers and draws the skybox.
		Run("collide Player Sea", "stick 0 1", "collide Player Floor", "wait 0.5", "stick 0 0");
		Assert.True(cam.transform.position.y > 0);
		Assert.Equal(300, RenderSettings.fogEndDistance);
		Assert.Equal(-1, cam.cullingMask);
		Assert.Equal(CameraClearFlags.Skybox, cam.clearFlags);

		// Another player's avatar: its name tag (PlayerSetup leaves NickToFace on for remote copies) turns to the
		// camera, and the avatar goes when the player leaves.
		Run("player+ Bob", "pad 1", "wait 0.5");
		Assert.Equal("Bob", Get<TextMesh>("Nickname#2").text);
		Assert.True(cam.transform.forward == Find("Nickname#2").transform.forward);
		Run("player- Bob");
		// After the player leaves, Find throws ArgumentException, which shows the avatar has been
		// removed.
		Assert.Throws<ArgumentException>(() => Find("Nickname#2"));

		// Raft parts are kept under an inactive Parts object, and one Combined mesh with the Wood
		// material is drawn instead.
		Assert.Equal("Parts", Find("Wall").transform.parent.name);
		Assert.False(Find("Parts").activeSelf);
		Assert.Equal("Wood", Find("Combined").GetComponentInChildren<MeshRenderer>().sharedMaterial.name);

		Run("click InventoryButton");
		Transform eq = Find("EquipmentCamera").transform;
		Assert.True(eq.gameObject.activeSelf);
		// Opening the inventory turns on the equipment camera at local position (0, 1, 2.5).
		Assert.Equal(new Vector3(0, 1, 2.5f), eq.localPosition);
	}
}
