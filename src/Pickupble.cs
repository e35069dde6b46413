/*
 * Syncs a pickup's tag and deterioration over Photon. The writer sends both each serialization and
 * readers take them back in the same order, string then float, which must stay matched.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Pickupble : MonoBehaviour, IPunObservable {

    private float _deterioration;
    
    #region Properties
    public float Deterioration {
        get { return _deterioration; }
        set { _deterioration = value; }
    }
    #endregion

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(gameObject.tag);
            stream.SendNext(_deterioration);
        } else {
            gameObject.tag = (string)stream.ReceiveNext();
            _deterioration = (float)stream.ReceiveNext();
        }
    }
}
