/*
 * Holds the shared profile sprites, the academy logo and the fonts, set in the inspector and
 * reached through a static Instance that survives scene loads. The academy logo starts as the
 * inspector sprite and is replaced once FetchAcademyLogo's download returns.
 */
using CommonLib;
using UnityEngine;

public class CommonSprites : MonoBehaviour
{
    [SerializeField]
    private Sprite singleProfilePic;

    [SerializeField]
    private Sprite singleProfilePicBig;
    
    [SerializeField]
    private Sprite groupProfilePic;

    [SerializeField]
    private Sprite groupIconBig;

    [SerializeField]
    private Sprite academyLogo;

    [SerializeField]
    private Font regularFont;

    [SerializeField]
    private Font mediumFont;

    [SerializeField]
    private Font boldFont;

    private static CommonSprites instance;

    private bool logoDownloaded;

    /// <summary>
    /// Whichever copy wakes last becomes Instance. Passing the component to DontDestroyOnLoad keeps
    /// its whole GameObject alive across scene loads.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this);
        instance = this;
    }

    /// <summary>
    /// Clears Instance whenever any copy is destroyed, even if that copy is not the current one.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
    }

    public static CommonSprites Instance
    {
        get
        {
            return instance;
        }
    }

    public Sprite SingleProfilePic
    {
        get
        {
            return singleProfilePic;
        }
    }
    
    public Sprite SingleProfilePicBig
    {
        get
        {
            return singleProfilePicBig;
        }
    }
    
    public Sprite GroupProfilePic
    {
        get
        {
            return groupProfilePic;
        }
    }
    
    public Sprite GroupIconBig
    {
        get
        {
            return groupIconBig;
        }
    }

    /// <summary>
    /// Until the callback fires, AcademyLogo returns the inspector sprite and LogoDownloaded stays
    /// false. The callback then sets the flag, stores the sprite and forwards it to the caller.
    /// </summary>
    public void FetchAcademyLogo(CommonUtils.GenericCallbackWithData downloadCallback)
    {
        ImageHandler.Instance.DownloadAcademyLogo((Sprite sprite) =>
        {
            logoDownloaded = true;
            academyLogo = sprite;
            downloadCallback?.Invoke(sprite);
        }, true);
    }

    public bool LogoDownloaded
    {
        get
        {
            return logoDownloaded;
        }
    }

    public Sprite AcademyLogo
    {
        get
        {
            return academyLogo;
        }
    }

    public Font RegularFont
    {
        get
        {
            return regularFont;
        }
    }
    
    public Font MediumFont
    {
        get
        {
            return mediumFont;
        }
    }
    
    public Font BoldFont
    {
        get
        {
            return boldFont;
        }
    }
}
