/*
 * Runs a registration screen. It sends name, email, password and an optional picture through the
 * API.Register coroutine. The email, password and button inputs are locked while the request runs.
 * A failure shows an alert whose close button unlocks them, and a success shows an alert that pops
 * the scene when dismissed. A picture chosen from the gallery is read from its file path and
 * resized. It is shown as a sprite and kept in _picture for the next registration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RegisterController : MonoBehaviour
{
    /// <summary>
    /// Holds the resized texture that is uploaded; it is destroyed and replaced each time a new
    /// picture loads.
    /// </summary>
    Texture2D _picture;
    
    public Image picturePlaceholder;
    public Image picture;
    public InputField nameInput;
    public InputField emailInput;
    public InputField passwordInput;
    public Button registerButton;
    
    public void PopScene()
    {
        SceneNavigation.Pop();
    }

    public void Register()
    {
        LockInterface();

        string username = nameInput.text;
        string email = emailInput.text;
        string password = passwordInput.text;

        // _picture is null when no picture has been loaded.
        StartCoroutine(API.Register(username, email, password, _picture, OnRegisterSuccess, OnRegisterFailed));
    }

    void OnRegisterSuccess(RegistrationResult result)
    {
        ShowRegistrationFeedback(result.imageUploaded);
    }

    void ShowRegistrationFeedback(bool uploadImageSuccess)
    {
        // Pop is passed as the alert's callback, so the scene closes after the alert.
        AlertManager.Instance.Show("registration-success", SceneNavigation.Pop);
    }

    void OnRegisterFailed(APIError error)
    {
        // Status 422 gets the "user exists" message; a null error or any other code gets the
        // generic failure message.
        if(error != null && error.statusCode == 422)
        {
            AlertManager.Instance
            .SetTitle(LanguageManager.GetTranslatedText("app_register_user_exists"))
                .SetMessage(LanguageManager.GetTranslatedText("app_register_user_exists_message"))
                .SetButtonFalse(LanguageManager.GetTranslatedText("app_generic_close"), UnlockInterface)
            .Show();
            return;
        }

        AlertManager.Instance
            .SetTitle(LanguageManager.GetTranslatedText("app_register_fail"))
                .SetMessage(LanguageManager.GetTranslatedText("app_register_fail_message"))
                .SetButtonFalse(LanguageManager.GetTranslatedText("app_generic_close"), UnlockInterface)
            .Show();
    }

    public void SelectPicture()
    {
        NativeGallery.GetImageFromGallery(OnImageWasPicked, string.Empty, "image/*", -1);
    }

    void OnImageWasPicked(string path)
    {
        // A null or empty path returns without changing the current picture.
        if(string.IsNullOrEmpty(path))
        {
            return;
        }

        StartCoroutine(LoadPicture(path));
    }

    void OnPictureChangeSuccess(Sprite sprite)
    {
        SetPicture(sprite);
    }

    void LockInterface()
    {
        emailInput.interactable = false;
        passwordInput.interactable = false;
        registerButton.interactable = false;
    }

    void UnlockInterface()
    {
        emailInput.interactable = true;
        passwordInput.interactable = true;
        registerButton.interactable = true;
    }

    // ------------------------
    // Helpers
    // ------------------------
    public void SetPicture(Sprite sprite)
    {
        // A null sprite hides the picture and shows the placeholder again.
        bool hasPicture = sprite != null;
        picturePlaceholder.enabled = !hasPicture;
        picture.enabled = hasPicture;
        picture.sprite = sprite;
    }

    IEnumerator LoadPicture(string path)
    {
        // Load image with WWW
        WWW www = new WWW("file://" + path);
        yield return www;

        // Get Texture
        Texture2D texture = www.texture;
        www.Dispose();
        // If no texture could be read, the earlier picture stays as it was.
        if(texture == null)
        {
            yield break;
        }

        // Resize
        if(_picture != null)
        {
            // The previous texture is released before the new one is stored.
            Destroy(_picture);
        }
        _picture = texture.ResizeAsRect(100);
        // The full-size texture is destroyed once the resized one is kept.
        Destroy(texture);

        // Create sprite from texture
        Rect rect = new Rect(0,0,_picture.width, _picture.height);
        // The pivot is the sprite's center.
        Sprite sprite = Sprite.Create(_picture, rect, Vector2.one * 0.5F);

        // Finish
        OnPictureChangeSuccess(sprite);
    }
}
