/*
 * Animates a trophy's stars. On start each star is scaled to zero, then after a delay of 1.5 s per
 * index it rotates and grows back and forth forever. Later stars reach larger scales; for example,
 * index 2 reaches 1.25.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShiningTrophy : MonoBehaviour
{
    [SerializeField]
    List<Image> stars;
    void Start()
    {
        for(int i=0; i < stars.Count;i++)
        {
            // Copied so that each delayed lambda captures its own index rather than the shared
            // loop variable.
            int index = i;
            stars[i].transform.localScale = new Vector3(0, 0, 1);
            Scene0Controller.Instance.CallAfterDelay(i * 1.5f,
                stars[i].transform,
                (data) =>
                {
                    Transform starTrans = (Transform) data;
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Join(starTrans.DORotate(new Vector3(0, 0, 180), 1));
                    mySequence.Join(starTrans.transform.DOScale(0.75f + index * 0.25f, 1));
                    mySequence.SetLoops(-1, LoopType.Yoyo);
                });
        }
    }
}
