/*
 * Email login form. Login locks the inputs and runs the API coroutine. Success stores the returned
 * id as the app token and pops the scene. Failure shows an alert whose close button unlocks the
 * form.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    public InputField emailInput;
    public InputField passwordInput;
    public Button loginButton;

    public void Login()
    {
        LockInterface();

        string email = emailInput.text;
        string password = passwordInput.text;

        StartCoroutine(API.LoginWithEmail(email, password, OnLoginSuccess, OnLoginFailed));
    }

    void OnLoginSuccess(EmailLoginResult result)
    {
        APIBase.saveAppToken(result.id);
        Analytics.LoginWithEmail();
        SceneNavigation.Pop();
    }

    void OnLoginFailed(APIError error)
    {
        // The inputs stay locked until this alert is closed, so no second login can start while it
        // is up.
        AlertManager.Instance
            .SetTitle(LanguageManager.GetTranslatedText("app_login_fail"))
                .SetMessage(LanguageManager.GetTranslatedText("app_login_fail_message"))
                .SetButtonFalse(LanguageManager.GetTranslatedText("app_generic_close"), UnlockInterface)
            .Show();
    }

    void LockInterface()
    {
        emailInput.interactable = false;
        passwordInput.interactable = false;
        loginButton.interactable = false;
    }

    void UnlockInterface()
    {
        emailInput.interactable = true;
        passwordInput.interactable = true;
        loginButton.interactable = true;
    }
}
