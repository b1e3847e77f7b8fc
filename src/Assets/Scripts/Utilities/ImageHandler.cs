/*
 * A process-wide image cache keyed by a list prefix and an id. Upload stores a sprite;
 * DeleteImage, RemoveImageCache and ClearCache drop sprites. Every Download method answers at once
 * by a cache lookup, falling back to a per-kind default sprite, and ignores its fbId, picType,
 * isBig and toRoundOff arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

// Pictures of players, chat groups, academies and organisers. There is no image server here: what this client uploads
// stays in the local cache, and a download answers from that cache, or else with the app's default picture.
public class ImageHandler
{
    public enum OrganiserImage
    {
        Logo,
        Signature
    }

    // The profile picture type chosen (PlayerInfo.profileImageType): 0 = the Facebook picture
    public static class UploadProfileImageOptions
    {
        public const int UseFacebook = 0;
        public const int NoData = 1;
    }

    public delegate void UploadImageCallback(Texture2D image);
    public delegate void UploadProfileImageCallback(int profilePicType, Texture2D image);

    /// <summary>
    /// These are key prefixes. The organiser prefix also gets the OrganiserImage name appended, as
    /// in "OrganiserCacheListLogo".
    /// </summary>
    private const string PROFILE_PIC_CACHE_LIST = "ProfilePicCacheList";
    private const string GROUP_PIC_CACHE_LIST = "GroupPicCacheList";
    private const string ACADEMY_LOGO_CACHE_LIST = "AcademyLogoCacheList";
    private const string ORGANISER_CACHE_LIST = "OrganiserCacheList";
    private const string ACADEMY_SIGNATURE_CACHE_LIST = "AcademySignatureCacheList";

    /// <summary>
    /// The instance is created eagerly, and the constructor is private, so there is a single cache.
    /// </summary>
    private static readonly ImageHandler instance = new ImageHandler();

    private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();
    private Sprite blankSprite;

    public static ImageHandler Instance
    {
        get
        {
            return instance;
        }
    }

    private ImageHandler() { }

    public void ClearCache()
    {
        cache.Clear();
    }

    public void UploadImage(Texture2D image, long id, bool isGroup = false)
    {
        // The sprite covers the whole texture with a centre pivot, and it replaces any earlier
        // sprite under the key: id 42 is stored as "ProfilePicCacheList_42".
        cache[cacheKey(isGroup ? GROUP_PIC_CACHE_LIST : PROFILE_PIC_CACHE_LIST, id)] = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
    }

    public void DeleteImage(long id, bool isGroup)
    {
        cache.Remove(cacheKey(isGroup ? GROUP_PIC_CACHE_LIST : PROFILE_PIC_CACHE_LIST, id));
    }

    /// <summary>
    /// The caller must pass the exact prefix text; an int id builds the same key as a long of equal
    /// value.
    /// </summary>
    public void RemoveImageCache(string listKey, int id)
    {
        cache.Remove(cacheKey(listKey, id));
    }

    public void DownloadProfilePic(long playerId, long fbId, int picType, Image target, bool isPlayerPic = false, bool toRoundOff = false)
    {
        // A cache miss gives the big default when isPlayerPic is set, and the normal default
        // otherwise.
        target.sprite = getProfilePic(playerId, isPlayerPic);
    }

    public void DownloadProfilePic(long playerId, long fbId, int picType, Action<Sprite> downloadCallback, bool isPlayerPic = false, bool toRoundOff = false)
    {
        downloadCallback(getProfilePic(playerId, isPlayerPic));
    }

    public void DownloadGroupPics(long groupId, Image target, Action<Sprite> downloadCallback = null)
    {
        target.sprite = getImage(GROUP_PIC_CACHE_LIST, groupId, CommonSprites.Instance.GroupProfilePic);
        // The callback receives the same sprite that was just set on the target.
        downloadCallback?.Invoke(target.sprite);
    }

    public void DownloadAcademyLogo(Action<Sprite> downloadCallback, bool isBig = false)
    {
        // This uses the current institution's id.
        DownloadAcademyLogo(GlobalData.Instance.CurrentInstitutionID, downloadCallback, isBig);
    }

    public void DownloadAcademyLogo(int institutionId, Action<Sprite> downloadCallback, bool isBig = false)
    {
        downloadCallback(getImage(ACADEMY_LOGO_CACHE_LIST, institutionId, CommonSprites.Instance.AcademyLogo));
    }

    public void DownloadSignature(Action<Sprite> downloadCallback)
    {
        downloadCallback(getImage(ACADEMY_SIGNATURE_CACHE_LIST, GlobalData.Instance.CurrentInstitutionID, BlankSprite));
    }

    public void DownloadOrganiserImage(long organiserId, OrganiserImage imageType, Image target, CommonUtils.GenericCallbackWithData downloadCallback, bool isBig = false)
    {
        // Organiser 5's signature is keyed "OrganiserCacheListSignature_5". The callback receives
        // the Image, not the sprite.
        target.sprite = getImage(ORGANISER_CACHE_LIST + imageType.ToString(), organiserId, BlankSprite);
        downloadCallback?.Invoke(target);
    }

    public void DownloadCoachProfile(string coachId, OrganiserImage imageType, Action<Sprite> downloadCallback, bool isBig = false)
    {
        // String coach ids share the organiser key space: coach "5" and organiser 5 read the same
        // entry.
        downloadCallback(getImage(ORGANISER_CACHE_LIST + imageType.ToString(), coachId, BlankSprite));
    }

    // A picture from elsewhere on the internet (video thumbnails, Facebook): not reachable from here
    public IEnumerator DownloadImage(string url, Action<Sprite> downloadCallback)
    {
        // With StartCoroutine, the callback runs one frame later and always gets the blank sprite.
        yield return null;
        downloadCallback(BlankSprite);
    }

    private Sprite getProfilePic(long playerId, bool isPlayerPic)
    {
        return getImage(PROFILE_PIC_CACHE_LIST, playerId, isPlayerPic ? CommonSprites.Instance.SingleProfilePicBig : CommonSprites.Instance.SingleProfilePic);
    }

    private Sprite getImage(string listKey, object id, Sprite defaultSprite)
    {
        Sprite sprite;
        // A miss returns the default without storing it.
        return cache.TryGetValue(cacheKey(listKey, id), out sprite) ? sprite : defaultSprite;
    }

    private static string cacheKey(string listKey, object id)
    {
        // The id is concatenated through ToString, so equal int, long and string ids map to one
        // key.
        return listKey + "_" + id;
    }

    private Sprite BlankSprite
    {
        get
        {
            if (blankSprite == null)
            {
                // The 2x2 blank sprite is built on first use and then reused.
                blankSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            }
            return blankSprite;
        }
    }
}
