/*
 * Picks a UI language at startup, either from a saved preference or from the device's system
 * language, shows the matching flag sprite and fills the welcome and login screen labels from
 * Localization. ChangeLanguage cycles through indices 0 to 4, saves the choice and then runs the
 * same update path as Awake. UpdateLanguage must set the language code before FormsText reads any
 * label text, so the two always run in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangSwitch : MonoBehaviour {

    [SerializeField] private Image langImage;
    /// <summary>
    /// Indexed directly by languageIndex, so it needs at least five sprites in the same order as
    /// the cases in UpdateLanguage (0 EN, 1 DE, 2 FR, 3 PT, 4 RU).
    /// </summary>
    [SerializeField] private Sprite[] flags;

    // Welcome Page
	[SerializeField] private Text licenseForm;
    [SerializeField] private Text applyBtnText;

    // Login Page
	[SerializeField] private Text mailPlaceForm;
	[SerializeField] private Text passwordPlaceForm;
	[SerializeField] private Text nicknamePlaceForm;
	[SerializeField] private Text rememberTextForm;
	[SerializeField] private Text loginBtnText;
    [SerializeField] private Text registerBtnText;
	[SerializeField] private Text gpsBtnText;
	[SerializeField] private Text mailResetForm;
	[SerializeField] private Text backBtnText;
    [SerializeField] private Text labelText;
    [SerializeField] private Text emailBtnText;
    [SerializeField] private Text fblogin;
    [SerializeField] private Text sendBtnText; 

    /// <summary>
    /// Shared by Awake, ChangeLanguage and UpdateLanguage; it selects both the flag sprite and the
    /// language code.
    /// </summary>
    private int languageIndex;

    private void Awake() {
        // A saved choice takes precedence over the system language, and unsupported system
        // languages fall back to English. ChangeLanguage saves the index.
        if (PlayerPrefs.HasKey("Language")) {
            languageIndex = PlayerPrefs.GetInt("Language");
        } else {
            switch (Application.systemLanguage) {
                case SystemLanguage.English:
                    languageIndex = 0;
                    break;
                case SystemLanguage.German:
                    languageIndex = 1;
                    break;
                case SystemLanguage.French:
                    languageIndex = 2;
                    break;
                case SystemLanguage.Portuguese:
                    languageIndex = 3;
                    break;
                case SystemLanguage.Russian:
                    languageIndex = 4;
                    break;
                default:
                    languageIndex = 0;
                    break;
            }
        }
        langImage.sprite = flags[languageIndex];
        UpdateLanguage();
    }

    public void ChangeLanguage() {
        // Wraps around: at index 4 (RU) the increment gives 5, which is above 4, so it resets to 0
        // (EN).
        ++languageIndex;
        if (languageIndex < 0 || languageIndex > 4) {
            languageIndex = 0;
        }
        // Saving here makes the next Awake take the saved-key branch instead of reading the system
        // language.
        PlayerPrefs.SetInt("Language", languageIndex);
        langImage.sprite = flags[languageIndex];
        UpdateLanguage();
    }

    private void UpdateLanguage() {
        switch (languageIndex) {

            case 0:
                Localization.SetLanguage("EN");
                break;

            case 1:
                Localization.SetLanguage("DE");
                break;

            case 2:
                Localization.SetLanguage("FR");
                break;

            case 3:
                Localization.SetLanguage("PT");
                break;

            case 4:
                Localization.SetLanguage("RU");
                break;

            // Any index outside 0 to 4 loads the English texts.
            default:
                Localization.SetLanguage("EN");
                break;
        }
        FormsText();
    }

    private void FormsText() {
		licenseForm.text = Localization.GetText("LICENSE");
        applyBtnText.text = Localization.GetText("APPLY");
		mailPlaceForm.text = Localization.GetText("ENTERMAIL");
		passwordPlaceForm.text = Localization.GetText("ENTERPASS");
		nicknamePlaceForm.text = Localization.GetText("ENTERNICK");
		rememberTextForm.text = Localization.GetText("REMEMBER");
		loginBtnText.text = Localization.GetText("LOGIN");
        registerBtnText.text = Localization.GetText("REGISTRATION");
		gpsBtnText.text = Localization.GetText("GPS");
		// The reset form reuses the ENTERMAIL key, so it shows the same text as the login mail
		// field.
		mailResetForm.text = Localization.GetText("ENTERMAIL");
		backBtnText.text = Localization.GetText("BACKBTN");
        sendBtnText.text = Localization.GetText("SENDBTN");
        emailBtnText.text = Localization.GetText("MAIL");
        fblogin.text = Localization.GetText("FBLogin");

        // labelText shows the LOGIN text while the parent of rememberTextForm is active and the
        // REGISTRATION text otherwise. The check runs only when the language is applied, so
        // toggling that object later does not update the label from here.
        if (rememberTextForm.transform.parent.gameObject.activeSelf) {
            labelText.text = Localization.GetText("LOGIN");
        } else {
            labelText.text = Localization.GetText("REGISTRATION");
        }
    }
} 
