/*
 * Drives a login and registration screen backed by FirebaseManager. Input callbacks validate the
 * text and cache the email, password and nickname that the buttons later send. Each request is
 * awaited, and on failure the first inner exception message is shown in the informer label.
 * isRegistration flips the panel between the login and registration layouts through
 * SwitchToRegistration, and Start restores remembered credentials from PlayerPrefs. Other buttons
 * start external sign-ins, send a password reset, or open external links.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;

public class FirebaseAuthorization : MonoBehaviour
{
    [SerializeField]
    private Animator animatorView;
    [SerializeField]
    private Animator animatorReset;
    [SerializeField]
    private Text informer;
    [SerializeField]
    private Text panelLabel;
    [SerializeField]
    private InputField resetEmailField;
    [SerializeField]
    private GameObject emailObject;
    [SerializeField]
    private GameObject passwordObject;
    [SerializeField]
    private GameObject nicknameObject;
    [SerializeField]
    private GameObject rememberObject;
    [SerializeField]
    private GameObject viewPanelObject;
    [SerializeField]
    private GameObject overPanels;
    [SerializeField]
    private GameObject gdprPanel;
    [SerializeField]
    private GameObject resetBtn;
    [SerializeField]
    private GameObject buttonsCnt;
    [SerializeField]
    private GameObject gpsObject;
    [SerializeField]
    private GameObject loadingPanel;

    private bool isRegistration = false;
    private string userEmail;
    private string userPassword;
    private string userNickname;

    private InputField emailField;
    private InputField passwordField;
    private InputField nicknameField;
    private Toggle rememberToggle;
    
    private void Awake()
    {
        // Awake caches these components before Start calls SwitchToRegistration, which reads them.
        emailField = this.emailObject.GetComponent<InputField>();
        passwordField = this.passwordObject.GetComponent<InputField>();
        nicknameField = this.nicknameObject.GetComponent<InputField>();
        rememberToggle = this.rememberObject.GetComponent<Toggle>();
    }

    private void Start()
    {
        // Only the password key decides whether saved credentials exist; the email is then read
        // from its own key.
        if (PlayerPrefs.HasKey("pData"))
        {
            userEmail = PlayerPrefs.GetString("eData");
            userPassword = PlayerPrefs.GetString("pData");
        }
        else
        {
            userEmail = string.Empty;
            userPassword = string.Empty;
        }

        // The remember toggle starts on exactly when a saved password was loaded.
        // SwitchToRegistration(false) then uses the toggle to refill the fields.
        if (String.IsNullOrEmpty(userPassword))
        {
            rememberToggle.isOn = false;
        }
        else
        {
            rememberToggle.isOn = true;
        }
        SwitchToRegistration(false);
    }

    public void NickName(string _name)
    {
        // Short input leaves the previously cached nickname unchanged and only shows the message.
        // Password and Email below follow the same pattern.
        if (_name.Length < 4)
        {
            informer.text = "NICKNAME MUST HAVE 4 OR MORE CHARS!";
            return;
        }
        else
        {
            userNickname = _name;
            informer.text = String.Empty;
        }
    }

    public void Password(string _pass)
    {
        if (_pass.Length < 6)
        {
            informer.text = "PASSWORD MUST HAVE 6 OR MORE CHARS!";
            return;
        }
        else
        {
            userPassword = _pass;
            informer.text = String.Empty;
        }
    }

    public void Email(string _mail)
    {
        if (!IsValidEmail(_mail))
        {
            informer.text = "PLEASE ENTER YOUR EMAIL!";
            return;
        }
        else
        {
            userEmail = _mail;
            informer.text = String.Empty;
        }
    }

    public async void RegisterButtonPressed()
    {
        informer.text = String.Empty;
        // The first press, in login mode, opens the registration layout with the consent panel;
        // the second press submits.
        if (isRegistration)
        {
            viewPanelObject.SetActive(true);
            gdprPanel.SetActive(false);
            // This check reads the field text, while the request sends the cached values set by
            // the field callbacks.
            if (emailField.text.Length < 5 || passwordField.text.Length < 6 || nicknameField.text.Length < 4)
            {
                return;
            }

            Task task = FirebaseManager.instance.RegistrationFirebase(userEmail, userPassword, userNickname);
            // WhenAny completes when the task does, without rethrowing its fault, so failure is
            // read from the task's state instead of caught as an exception.
            await Task.WhenAny(task);
            if (task.IsCanceled || task.IsFaulted)
            {
                if (task.Exception.InnerExceptions.Count > 0)
                {
                    informer.text = task.Exception.InnerExceptions[0].Message;
                }
                // Returning here skips the flag flip at the end, so a failed registration stays in
                // registration mode.
                return;
            }

            SwitchToRegistration(false);
            buttonsCnt.SetActive(true);
        }
        else
        {
            gdprPanel.SetActive(true);
            viewPanelObject.SetActive(false);
            SwitchToRegistration(true);
            buttonsCnt.SetActive(false);
        }
        isRegistration = !isRegistration;
    }

    public async void LoginButtonPressed()
    {
        if (!isRegistration)
        {
            // Both the raw fields and the cached values must pass, so the fields must hold text
            // and the callbacks must have accepted credentials.
            if (emailField.text.Length < 5 || passwordField.text.Length < 6 || userPassword.Length < 6 ||
                userEmail.Length < 5)
            {
                return;
            }

            Task task = FirebaseManager.instance.LoginFirebase(userEmail, userPassword);
            viewPanelObject.SetActive(false);
            overPanels.SetActive(false);
            loadingPanel.SetActive(true);
            // The connecting message appears only if the login task has not already finished.
            if (!task.IsCompleted)
            {
                informer.text = Localization.GetText("CONNECT");

            }
            await Task.WhenAny(task);
            if (task.IsCanceled || task.IsFaulted)
            {
                if (task.Exception.InnerExceptions.Count > 0)
                {
                    informer.text = task.Exception.InnerExceptions[0].Message;
                }
                // Failure restores the login panels; on success the loading panel is left showing.
                viewPanelObject.SetActive(true);
                overPanels.SetActive(true);
                loadingPanel.SetActive(false);
                return;
            }

            // With remember on, the email and password are stored under the keys Start reads; with
            // it off, both keys are deleted.
            if (rememberToggle.isOn)
            {
                PlayerPrefs.SetString("eData", userEmail);
                PlayerPrefs.SetString("pData", userPassword);
            }
            else
            {
                PlayerPrefs.DeleteKey("eData");
                PlayerPrefs.DeleteKey("pData");
            }
        }
        else
        {
            // In registration mode this button acts as a back action to the login layout.
            SwitchToRegistration(false);
            isRegistration = !isRegistration;
        }
    }

    public void LoginGPS()
    {
        // The sign-in call is not awaited, so the panels stay hidden here whatever its outcome.
        FirebaseManager.instance.GPS_SignIn();
        viewPanelObject.SetActive(false);
        overPanels.SetActive(false);
        loadingPanel.SetActive(true);
        informer.text = Localization.GetText("CONNECT");
    }

    public void FBLogin()
    {
        FirebaseManager.instance.LoginFacebook();
    }

    public void ResetButtonPressed(bool _enable)
    {
        // Prefills the reset field from the cached email, then swaps the two panels' animations in
        // either direction.
        resetEmailField.text = userEmail;

        if (_enable)
        {
            animatorView.Play("login_hide");
            animatorReset.Play("login_show");
        }
        else
        {
            animatorReset.Play("login_hide");
            animatorView.Play("login_show");
        }
    }

    public async void SentButtonPressed()
    {
        // Sends the cached email; the reset field's text is not read here.
        Task task = FirebaseManager.instance.PasswordRequest(userEmail);
        await Task.WhenAny(task);
        if (task.IsCanceled || task.IsFaulted)
        {
            if (task.Exception.InnerExceptions.Count > 0)
            {
                informer.text = task.Exception.InnerExceptions[0].Message;
            }
            return;
        }
        informer.text = "Password reset email sent successfully.";
        ResetButtonPressed(false);
    }

    public void GoCommunity()
    {
        Application.OpenURL("https://www.facebook.com/groups/example-community/");
    }

    public void GoInstagramm()
    {
        Application.OpenURL("instagram://user?username=example_gamestudio");
    }

    private void SwitchToRegistration(bool _state)
    {
        // The login layout refills the fields from cached values only when remember is on. The
        // registration layout clears all three fields.
        if (_state == false)
        {
            nicknameObject.SetActive(false);
            rememberObject.SetActive(true);
            panelLabel.text = Localization.GetText("LOGIN");

            resetBtn.SetActive(true);
            gpsObject.SetActive(true);
            if (rememberToggle.isOn)
            {
                emailField.text = userEmail;
                passwordField.text = userPassword;
                
            }

        }
        else if (_state)
        {
            nicknameObject.SetActive(true);
            rememberObject.SetActive(false);
            panelLabel.text = Localization.GetText("REGISTRATION");
            emailField.text = String.Empty;
            passwordField.text = String.Empty;
            nicknameField.text = String.Empty;

            resetBtn.SetActive(false);

            gpsObject.SetActive(false);
        }
    }

    private bool IsValidEmail(string email)
    {
        Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        Match match = regex.Match(email);
        if (match.Success)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
