/*
 * Animates the win popup. At Start it scatters copies of the star images around the centre. Once
 * the open transition finishes, it scales in and spins the ray image, spins every small star, and
 * repeatedly sends the big stars outward while fading them. Positions are random polar offsets, so
 * each popup instance looks different, and every tween loops without end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Messages;
using CommonLib;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinnerPopup : BaseGameEndPopup
{
    [SerializeField] private Image winRays;
    [SerializeField] private List<Image> stars;
    [SerializeField] private Image bigStar;

    /// <summary>
    /// starList holds each star template plus its clones. bigStarList holds only clones of bigStar,
    /// so the template itself is not animated by this class.
    /// </summary>
    private List<Image> starList = new List<Image>();
    private List<Image> bigStarList = new List<Image>();

    /// <summary>
    /// Copies per star template, counting the original, so N templates give N × 15 small stars.
    /// </summary>
    private const int REPEAT_COUNT = 15;

    private void Start()
    {
        // Rays start at zero scale so onOpenComplete can grow them in.
        winRays.transform.localScale = Vector3.zero;
        int starCount = stars.Count;
        int minAngle = 0;
        int maxAngle = 360;
        int minDistance = 100;
        int maxDistance = 350;

        for (int j = 0; j < starCount; j++)
        {
            starList.Add(stars[j]);
            setStarPosition(stars[j], minAngle, maxAngle, minDistance, maxDistance);
            for (int i = 1; i < REPEAT_COUNT; i++)
            {
                Image starImage = Instantiate(stars[j]);
                starImage.transform.SetParent(stars[j].transform.parent, false);
                starList.Add(starImage);
                setStarPosition(starImage, minAngle, maxAngle, minDistance, maxDistance);
            }
        }
        
        
        // Clones 45 big stars and places each like the small stars; onOpenComplete later resets
        // them to the centre.
        for (int i = 0; i < 45; i++)
        {
            Image starImage = Instantiate(bigStar);
            starImage.transform.SetParent(bigStar.transform.parent, false);
            bigStarList.Add(starImage);
            setStarPosition(starImage, minAngle, maxAngle, minDistance, maxDistance);
        }
    }
    
    /// <summary>
    /// Places the star at a random radius and angle. The integer overload of Random.Range excludes
    /// the maximum, so with the Start values the distance falls from 100 to 349. Because sin² +
    /// cos² = 1, the star lies exactly that far from the parent origin.
    /// </summary>
    private void setStarPosition(Image star, int minAngle,  int maxAngle, int minDistance, int maxDistance)
    {
        float angle = UnityEngine.Random.Range(minAngle, maxAngle);
        float distance = UnityEngine.Random.Range(minDistance, maxDistance);

        Vector2 pos = new Vector2(distance * Mathf.Sin(angle), distance * Mathf.Cos(angle));
        star.transform.localPosition = pos;
    }
    
    protected override void onOpenComplete()
    {
        base.onOpenComplete();
        float rayScaleTime = 0.3f;
        float rotateTimer = 10f;
        float starScaleTime = 1f;
        // Incremental loops add 180 degrees each cycle, giving continuous rotation: the rays turn
        // once every 20 seconds and the small stars once every 2 seconds.
        winRays.transform.DOScale(1, rayScaleTime).OnComplete(() =>
        {
            winRays.transform.DORotate(new Vector3(0, 0, 180), rotateTimer).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);
        });
        

        int starCount = starList.Count;
        for (int i = 0; i < starCount; i++)
        {
            starList[i].transform.DORotate(new Vector3(0, 0, 180), rotateTimer / 10).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);
        }

        int minAngle = 0;
        int maxAngle = 360;
        int minDistance = 250;
        int maxDistance = 450;
        
        starCount = bigStarList.Count;
        for (int i = 0; i < starCount; i++)
        {
            // Each big star's target is chosen once here, so every loop replays the same flight
            // from the centre to a point 250 to 449 units out.
            float angle = UnityEngine.Random.Range(minAngle, maxAngle);
            float distance = UnityEngine.Random.Range(minDistance, maxDistance);

            Vector2 pos = new Vector2(distance * Mathf.Sin(angle), distance * Mathf.Cos(angle));
            
            bigStarList[i].transform.localPosition = Vector3.zero;
            Color end = bigStarList[i].color;
            end.a = 0;

            // The sequence waits 3 seconds, then fades alpha to 0 and moves outward over 1 second.
            // Join runs both tweens in parallel.
            Sequence seq = DOTween.Sequence();
            seq.SetDelay(3);
            seq.Join(bigStarList[i].DOColor(end, starScaleTime).SetEase(Ease.InQuad));
            seq.Join(bigStarList[i].transform.DOLocalMove(pos, starScaleTime).SetEase(Ease.OutQuad));
            seq.SetLoops(-1);
        }
    }
}
