/*
 * Handles the remove-ads screen buttons: it pushes an info scene onto the navigation stack and
 * opens the configured terms and privacy links.
 */
using UnityEngine;

public class RemoveAdsController : MonoBehaviour
{
    public GameObject restoreButton;
    public string termsURL;
    public string privacyURL;
    
    void Start()
    {
        // The restore button is shown only when running on iPhone.
        restoreButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public void ShowMoreInfo()
    {
        SceneNavigation.Push("RemoveAdsInfo");
    }

    public void clickTermsOfUseButton()
    {
        Application.OpenURL(termsURL); 
    }

    public void clickPrivacyPolicyButton()
    {
        Application.OpenURL(privacyURL); 
    }
}
