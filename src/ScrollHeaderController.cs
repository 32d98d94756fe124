/*
 * Blends a title header between an expanded state (large font, small margins) and a collapsed
 * state as a ScrollRect scrolls, or pins it to one state. Start applies the initial state and the
 * localized title, then subscribes OnScroll only in Animated mode. A time from 0 to 1 interpolates
 * the two StateData values into the title's RectTransform, font size and background opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScrollHeaderController : MonoBehaviour
{
    public enum Behaviour
    {
        Animated,
        AlwaysCollapsed,
        AlwaysExpanded
    }

    public TextMeshProUGUI title;
    public Image background;
    public ScrollRect scrollRect;

    public Behaviour behaviour = Behaviour.Animated;

    StateData collapsedData = new StateData()
    {
        fontSize = 41,
        left = 83,
        top = 16,
        right = 196
    };

    StateData expandedData = new StateData()
    {
        fontSize = 70,
        left = 20,
        top = -46,
        right = 20
    };

    public float scrollAnimationOffset = 100F;
    public float expandedLeftMargin = 20F;
    public string localizationKey = string.Empty;

    void Start()
    {
        Setup();

        if(!string.IsNullOrEmpty(localizationKey))
        {
            title.text = LanguageManager.GetTranslatedText(localizationKey);
        }

        if(behaviour != Behaviour.Animated)
        {
            // Fixed modes never register the scroll listener, so the state applied in Setup stays.
            enabled = false;
        }
        else
        {
            scrollRect.onValueChanged.AddListener(OnScroll);
        }
    }

    void OnScroll(Vector2 position)
    {
        float posY = scrollRect.content.anchoredPosition.y;
        // Moving the content up by scrollAnimationOffset fully collapses the header; with the
        // default 100, a content y of 50 gives time 0.5 and font size 55.5.
        float time = Mathf.Clamp01(posY / scrollAnimationOffset);
        SetAnimationTime(time);
    }

    void Setup()
    {
        // The inspector margin overrides the expanded left value before any state is applied.
        expandedData.left = this.expandedLeftMargin;

        if(behaviour == Behaviour.Animated || behaviour == Behaviour.AlwaysExpanded)
        {
            SetAnimationTime(0F);
        }
        else
        {
            SetAnimationTime(1F);
        }
    }

    /// <summary>
    /// Reapplies the state when inspector values change, so edits show without entering play mode.
    /// </summary>
    void OnValidate()
    {
        Setup();
    }

    StateData InterpolateData(float time)
    {
        return new StateData()
        {
            fontSize = Mathf.Lerp(expandedData.fontSize, collapsedData.fontSize, time),
            left = Mathf.Lerp(expandedData.left, collapsedData.left, time),
            right = Mathf.Lerp(expandedData.right, collapsedData.right, time),
            top = Mathf.Lerp(expandedData.top, collapsedData.top, time),
        };
    }

    void SetAnimationTime(float time)
    {
        var data = InterpolateData(time);

        RectTransform rt = title.transform as RectTransform;
        rt.offsetMin = new Vector2(data.left, rt.offsetMin.y);
        // offsetMax is measured from the top-right anchor, so the right margin is negated.
        rt.offsetMax = new Vector2(-data.right, rt.offsetMax.y);
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, data.top);
        title.fontSize = data.fontSize;
        title.fontSizeMax = data.fontSize;

        // The background fades from transparent white at time 0 to opaque white at time 1.
        background.color = Color.Lerp(new Color(1F, 1F, 1F, 0F), Color.white, time);
    }

    // --------------------
    // Data
    // --------------------
    struct StateData
    {
        public float fontSize;
        public float left;
        public float right;
        public float top;
    }
}
