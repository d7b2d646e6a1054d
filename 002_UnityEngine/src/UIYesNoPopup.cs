/*
 * Generic popup with a title, text, optional image, close button and up to two buttons. Callers
 * use the static helpers, which build a YesNoConfig and route it through EventRouter as the
 * OpenPopup payload for PopupNames.YesNoPopup. RefreshContent expects that config as its payload
 * and applies it to the labels and buttons. It also keeps the config so PressYes and PressNo can
 * close the popup and then run the chosen button's callback.
 */
using System;
using UnityEngine;

public class UIYesNoPopup : ZalnoviaScreenBase
{
    const string    kDefaultNoButton    = "NO";
    const string    kDefaultYesButton   = "YES";


    [SerializeField]
    ZalnoviaTextPro    m_headerLabel;
    [SerializeField]
    ZalnoviaTextPro    m_textLabel;
    [SerializeField]
    GameObject      m_closeButton;
    [SerializeField]
    UIButtonSpawner m_yesButton;
    [SerializeField]
    UIButtonSpawner m_noButton;

    [Header("Image")]
    [SerializeField]
    GameObject      m_ImageParent;
    [SerializeField]
    ZalnoviaImage      m_Image;
    

    /// <summary>
    /// Config from the latest RefreshContent; PressYes and PressNo read their callbacks from it.
    /// </summary>
    UIYesNoPopup.YesNoConfig    currentConfig;


    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        // The payload must be a YesNoConfig; null or any other type makes this cast throw.
        currentConfig = (YesNoConfig)payload;

        m_headerLabel.text      = currentConfig.Title;
        m_textLabel.text        = currentConfig.Text;
        m_closeButton.SetActive(currentConfig.ShowCloseButton);

        // A ButtonConfig left at its default has IsVisible false, so any button a config does not
        // set stays hidden.
        m_yesButton.gameObject.SetActive(currentConfig.YesButton.IsVisible);   
        m_yesButton.text        = currentConfig.YesButton.Text;

        m_noButton.gameObject.SetActive(currentConfig.NoButton.IsVisible);    
        m_noButton.text         = currentConfig.NoButton.Text;

        m_ImageParent.SetActive(currentConfig.Image != null);
        m_Image.sprite          = currentConfig.Image;
    }


    public void PressYes()
    {
        // The popup is closed before the callback runs, and a button without a callback only
        // closes it.
        Close();

        if (currentConfig.YesButton.Callback != null)
        {
            currentConfig.YesButton.Callback();
        }
    }


    public void PressNo()
    {
        Close();

        if (currentConfig.NoButton.Callback != null)
        {
            currentConfig.NoButton.Callback();
        }  
    }


    /// <summary>
    /// One-button confirm labelled with the localised OK text. The No button stays at its default
    /// and so is hidden.
    /// </summary>
    public static void ShowConfirm(string title, string text, Action onConfirm = null)
    {
        ShowConfirm(title, text, ZalnoviaCore.Localise(LocalisationKeys.GENERAL_BUTTON_OK), onConfirm);
    }


    public static void ShowConfirm(string title, string text, string confirmText, Action onConfirm = null)
    {
        Show(new YesNoConfig()
        {
            Title           = title,
            Text            = text,
            YesButton       = new ButtonConfig(confirmText, onConfirm),
            ShowCloseButton = true
        });
    }


    public static void ShowConfirmWithImage(string title, string text, Sprite image, Action onConfirm = null)
    {
        ShowConfirmWithImage(title, text, image, ZalnoviaCore.Localise(LocalisationKeys.GENERAL_BUTTON_OK), onConfirm);
    }


    public static void ShowConfirmWithImage(string title, string text, Sprite image, string confirmText, Action onConfirm = null)
    {
        Show(new YesNoConfig()
        {
            Title           = title,
            Text            = text,
            Image           = image,
            YesButton       = new ButtonConfig(confirmText, onConfirm),
            ShowCloseButton = true
        });
    }


    /// <summary>
    /// Builds a config from UIPopupSettings. Each button exists only when its Show flag is set. An
    /// empty button text falls back to the localised OK or Cancel text.
    /// </summary>
    public static void Show(UIPopupSettings settings, Action onYes = null, Action onNo = null)
    {
        var config  = new YesNoConfig()
        {
            Title           = settings.Title,
            Text            = settings.Content,
            Image           = settings.Image,
            ShowCloseButton = settings.ShowCloseButton
        };

        if (settings.ShowYesButton)
        {
            var buttonText  = settings.YesButtonText;
            if (string.IsNullOrEmpty(buttonText))
            {
                buttonText = ZalnoviaCore.Localise(LocalisationKeys.GENERAL_BUTTON_OK);
            }

            // The steps run in order: the caller's action, then screen navigation, then the
            // follow-up popup. A NULL screen or a None popup skips its step.
            Action buttonCallback   = () =>
            {
                if (onYes != null)
                {
                    onYes();
                }

                if (settings.YesScreenToGoTo != ZalnoviaUIScreenNames.NULL)
                {
                    EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, settings.YesScreenToGoTo);
                }

                if (settings.YesPopupToShow != PopupNames.None)
                {
                    EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, settings.YesPopupToShow);
                }        
            };

            config.YesButton = new ButtonConfig(buttonText, buttonCallback);
        }

        if (settings.ShowNoButton)
        {
            var buttonText  = settings.NoButtonText;
            if (string.IsNullOrEmpty(buttonText))
            {
                buttonText = ZalnoviaCore.Localise(LocalisationKeys.GENERAL_BUTTON_CANCEL);
            }

            // Mirrors the Yes button, using the No fields of the settings.
            Action buttonCallback   = () =>
            {
                if (onNo != null)
                {
                    onNo();
                }

                if (settings.NoScreenToGoTo != ZalnoviaUIScreenNames.NULL)
                {
                    EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, settings.NoScreenToGoTo);
                }

                if (settings.NoPopupToShow != PopupNames.None)
                {
                    EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, settings.NoPopupToShow);
                }
            };

            config.NoButton = new ButtonConfig(buttonText, buttonCallback);
        }

        Show(config);
    }


    public static void Show(YesNoConfig config)
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, PopupNames.YesNoPopup, config);
    }


    /// <summary>
    /// The first constructor makes a visible button with an action. The second sets only visibility
    /// and text, leaving Callback null.
    /// </summary>
    public struct ButtonConfig
    {
        public bool     IsVisible;
        public Action   Callback;
        public string   Text;

        public ButtonConfig(string text, Action callback)
        {
            IsVisible   = true;
            Text        = text;
            Callback    = callback;
        }

        public ButtonConfig(bool isVisible, string text)
        {
            IsVisible   = isVisible;
            Text        = text;
            Callback    = null;
        }
    }


    /// <summary>
    /// Fields left unset keep their defaults: a null Image hides the image section, and default
    /// buttons are hidden.
    /// </summary>
    public struct YesNoConfig
    {
        public string       Title;
        public string       Text;
        public bool         ShowCloseButton;
        public Sprite       Image;
        public ButtonConfig NoButton;
        public ButtonConfig YesButton;
    }
}
