/*
 * Holds four survival meters in the 0 to 1 range: sleep, thirst, hunger and health. Each setter
 * clamps the value and writes it to a UI Image fill. A coroutine lowers thirst, hunger and sleep
 * each tick, then drains or regenerates health depending on those needs, with inventory modifiers.
 * Health decreases are scaled by inventory defence, and reaching zero raises IsDeath, which opens
 * PlayerUI's death dialog. Rewarded ads, a free revive and an in-app purchase restore the meters.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PlayerStats : MonoBehaviour {
    [SerializeField]
    private Inventory inventory;

    [SerializeField]
    private Image sleepLevel;
    [SerializeField]
    private Image thirstLevel;
    [SerializeField]
    private Image hungryLevel;
    [SerializeField]
    private Image healthLevel;
    /// <summary>
    /// Seconds between ticks. This drops to a quarter while health is below 0.4 and thirst is above
    /// 0.7.
    /// </summary>
    [SerializeField]
    private float updateTime = 10f;
    [SerializeField]
    private float thirstPower = 0.05f;
    [SerializeField]
    private float hungryPower = 0.05f;
    [SerializeField]
    private float healthPower = 0.05f;
    [SerializeField]
    private float sleepPower = 0.05f;

    /// <summary>
    /// All meters start full.
    /// </summary>
    private float sleepValue = 1;
    private float thirstValue = 1;
    private float hungryValue = 1;
    private float healthValue = 1;

    public float Sleep {
        get { return sleepValue; }
        set {
            sleepValue = Mathf.Clamp(value, 0, 1);
            sleepLevel.fillAmount = sleepValue;
        }
    }

    public float Thirst {
        get { return thirstValue; }
        set {
            thirstValue = Mathf.Clamp(value, 0, 1);
            thirstLevel.fillAmount = thirstValue;
        }
    }

    public float Hungry {
        get { return hungryValue; }
        set {
            hungryValue = Mathf.Clamp(value, 0, 1);
            hungryLevel.fillAmount = hungryValue;
        }
    }

    public float Health {
        get { return healthValue; }
        set {
            // Any decrease is reduced by DefenceValue percent before clamping; e.g. a 0.05 hit
            // with DefenceValue 10 takes 0.045.
            if (value < healthValue) { value = healthValue - (healthValue - value) * (1f - inventory.DefenceValue / 100f); }
            healthValue = Mathf.Clamp(value, 0, 1);
            healthLevel.fillAmount = healthValue;
            Color c = blood.color;
            // Blood overlay alpha is 0.5 minus health; for example, health 0.2 gives alpha 0.3,
            // and any health at or above 0.5 hides it.
            c.a = Mathf.Clamp(0.5f - healthValue, 0f, 1f);
            blood.color = c;
            // Reaching zero only sets IsDeath; clearing it is left to the revive paths.
            if (healthValue <= 0) { IsDeath = true; }
        }

    }

    [SerializeField]
    private AudioSource coughAudio;
    [SerializeField]
    private AudioClip coughClip;

    [SerializeField]
    private Image blood;

    private bool isDeath = false;

    public bool IsDeath {
        get { return isDeath; }
        set {
            isDeath = value;
            playerUI.DeathDialog(value);
        }
    }

    private PlayerUI playerUI;

    private void Awake() {
        playerUI = GetComponent<PlayerUI>();
    }

    private void Start() {
        StartCoroutine(UpdateStats());
    }

    private IEnumerator UpdateStats() {

        // Each tick scales the drain by the inventory regeneration values. For example,
        // thirstPower 0.05 with ThirstRegenerationValue 0.2 lowers thirst by 0.04.
        while (true) {
            if(Health < 0.4f && Thirst > 0.7f) { yield return new WaitForSeconds(updateTime / 4); }
            else { yield return new WaitForSeconds(updateTime); }
            Thirst -= thirstPower - thirstPower * inventory.ThirstRegenerationValue;
            Hungry -= hungryPower - hungryPower * inventory.HungryRegenerationValue;
            Sleep -= sleepPower;
            

            // Health drops when thirst and hunger are both empty, or when sleep is empty. It rises
            // by 0.2 plus HealthRegenerationValue/5 only while thirst and hunger are above 0.7 and
            // sleep is above 0.1.
            if ((thirstValue <= 0 && hungryValue <= 0) || sleepValue <= 0) {
                Health -= healthPower;
                coughAudio.PlayOneShot(coughClip);
            }

            else if (thirstValue > 0.7f && hungryValue > 0.7f && sleepValue > 0.1f)
                Health += 0.2f + (inventory.HealthRegenerationValue / 5);
        }
    }

    private int parameterId;

    /// <summary>
    /// Acts only when the ad is ready. It stores id for the callback and nearly freezes time while
    /// the ad shows. Each of the three results puts timeScale back to 1.
    /// </summary>
    public void RewardRegenerate(int id) {
        if (Advertisement.IsReady("rewardedVideo")) {
            parameterId = id;
            Time.timeScale = 0.001f;
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = HandleShowResult });
        }

    }

    private void HandleShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                // Ids 0 to 3 raise one meter each; id 4 revives with all meters at 0.75.
                switch (parameterId) {
                    case 0:
                        Thirst += 0.8f;
                        break;
                    case 1:
                        Hungry += 0.7f;
                        break;
                    case 2:
                        Health += 0.4f;
                        break;
                    case 3:
                        Sleep += 0.8f;
                        break;
                    case 4:
                        IsDeath = false;
                        Sleep = 0.75f;
                        Thirst = 0.75f;
                        Hungry = 0.75f;
                        Health = 0.75f;
                        inventory.ResurrectionItemsUpdate(0.5f);
                        break;
                }
                Time.timeScale = 1f;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                Time.timeScale = 1f;
                break;
            case ShowResult.Failed:
                Debug.Log("The ad failed to be shown.");
                Time.timeScale = 1f;
                break;
        }
    }

    /// <summary>
    /// Mode 0 revives for free at half meters, mode 1 goes through the ad path with id 4, and mode
    /// 2 buys consumable 2 with PaidResurrection as the callback.
    /// </summary>
    public void Resurrection(int mod) {
        switch (mod) {
            case 0:
                IsDeath = false;
                Sleep = 0.5f;
                Thirst = 0.5f;
                Hungry = 0.5f;
                Health = 0.5f;
                inventory.ResurrectionItemsUpdate(0);
                break;
            case 1:
                //rewarded buy
                RewardRegenerate(4);
                break;
            case 2:
                //paid resurrection
                IAPManager.instance.BuyConsumable(2, PaidResurrection);
                break;
        }
    }

    /// <summary>
    /// Restores every meter to full and clears IsDeath; unlike the other revive paths, it leaves
    /// inventory untouched.
    /// </summary>
    private void PaidResurrection() {
        IsDeath = false;
        Sleep = 1f;
        Thirst = 1f;
        Hungry = 1f;
        Health = 1f;
    }
}
