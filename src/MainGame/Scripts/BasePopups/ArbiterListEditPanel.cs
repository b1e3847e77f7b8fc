/*
 * Keeps a set of arbiter row views in step with a list of tournament arbiters, and lets the user
 * add, delete and retype arbiters. SetData reuses the existing rows, clones the first serialized
 * row for any extra arbiters and removes surplus rows. Each row reports type changes and deletions
 * back through the two callbacks it is given. New arbiters are picked in an add-participants popup
 * that lists institution coaches who have no row yet. ArbiterList reads the arbiters back out of
 * the rows, sorted.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Messages;
using CommonLib;

public class ArbiterListEditPanel : MonoBehaviour
{
    [SerializeField]
    List<SingleArbiterSelectionView> arbiterViewList;
    bool showTablesToMonitor = true;
    /// <summary>
    /// Taken from the first serialized row on the first SetData call, and kept even after it leaves
    /// the list so it can still be cloned.
    /// </summary>
    SingleArbiterSelectionView arbiterViewTemplate;

    SingleArbiterSelectionView CreateArbiterView()
    {
        // The clone goes under the template's parent, keeping its local transform. It must be
        // activated because the template may have been hidden by removeArbiterView.
        SingleArbiterSelectionView arbiterView = GameObject.Instantiate(arbiterViewTemplate, arbiterViewTemplate.transform.parent, false);
        arbiterView.gameObject.SetActive(true);
        return arbiterView;
    }

    void removeArbiterView(SingleArbiterSelectionView arbiterView)
    {
        arbiterViewList.Remove(arbiterView);
        // The template is only hidden, never destroyed, so later calls can still clone it.
        if (arbiterView == arbiterViewTemplate)
            arbiterView.gameObject.SetActive(false);
        else
            GameObject.Destroy(arbiterView.gameObject);
    }

    public void SetData(List<TournamentArbiter> arbiterList, bool showTablesToMonitor)
    {
        // Sorts the caller's list in place, so the rows appear in the same order that ArbiterList
        // returns.
        arbiterList.Sort(Utilities.SortArbiters);
        // On the first call the serialized list must hold at least one row.
        if (arbiterViewTemplate == null)
            arbiterViewTemplate = arbiterViewList[0];

        this.showTablesToMonitor = showTablesToMonitor;
        int arbiterViewCount = arbiterViewList.Count;
        int arbiterCount = arbiterList.Count;

        int mappingCount = arbiterViewCount < arbiterCount ? arbiterViewCount : arbiterCount;

        // just do mappings
        for(int i=0;i<mappingCount;i++)
        {
            arbiterViewList[i].SetData(arbiterList[i], showTablesToMonitor, arbiterTypeChangeCallback, deleteArbiterCallback);
        }

        // create mappings for remaining
        for(int i=mappingCount;i< arbiterCount;i++)
        {
            SingleArbiterSelectionView arbiterView = CreateArbiterView();
            arbiterView.SetData(arbiterList[i], showTablesToMonitor, arbiterTypeChangeCallback, deleteArbiterCallback);
            arbiterViewList.Add(arbiterView);
        }

        // remove un assigned views
        for(int i=arbiterCount;i<arbiterViewCount;i++)
        {
            // Each removal shifts the later rows down, so the same index is removed on every pass.
            // For example, 5 rows and 2 arbiters removes index 2 three times.
            removeArbiterView(arbiterViewList[arbiterCount]);
        }
    }

    void arbiterTypeChangeCallback(object arbiterObject)
    {
        SingleArbiterSelectionView changedArbiter = (SingleArbiterSelectionView)arbiterObject;
        // Only the first other head arbiter found is demoted to assistant, and its row is told to
        // refresh.
        if(changedArbiter.Arbiter.arbiterType == (int)ArbiterType.HEAD_ARBITER)
        {
            // make some one asst
            foreach(SingleArbiterSelectionView arbiter in arbiterViewList)
            {
                if(!changedArbiter.Equals(arbiter))
                {
                    if(arbiter.Arbiter.arbiterType == (int)ArbiterType.HEAD_ARBITER)
                    {
                        arbiter.Arbiter.arbiterType = (int)ArbiterType.ASST_ARBITER;
                        arbiter.OnArbiterTypeChanged();
                        break;
                    }
                }
            }
        }
    }

    void deleteArbiterCallback(object arbiterObject)
    {
        SingleArbiterSelectionView deleteArbiter = (SingleArbiterSelectionView)arbiterObject;
        foreach (SingleArbiterSelectionView arbiter in arbiterViewList)
        {
            if (deleteArbiter.Equals(arbiter))
            {
                removeArbiterView(arbiter);
                // Stopping right after the removal avoids going on with a foreach over a list that
                // has just changed, which would throw.
                break;
            }
        }
    }

    public void OnAddAnotherArbiterClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<BasePlayer> allCoaches = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, false, true, true);
        List<long> alreadySelectedCoachList = new List<long>();
        // Despite its name, the list collects the ids of coaches who have no row yet, and these
        // are what the popup offers.
        foreach(BasePlayer coach in allCoaches)
        {
            bool isAlreadySelected = false;
            foreach(SingleArbiterSelectionView arbiterView in arbiterViewList)
            {
                if (coach.playerId == arbiterView.Arbiter.playerId)
                {
                    isAlreadySelected = true;
                    break;
                }

            }
            if (!isAlreadySelected)
                alreadySelectedCoachList.Add(coach.playerId);
        }
        AddParticipantsPopup addParticipantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<AddParticipantsPopup>(PopupLayer.Instance.Layer2, true);
        addParticipantsPopup.SetData(alreadySelectedCoachList,(selectedList) =>
        {
            List<long> playerIdList = (List<long>)selectedList;
            foreach (BasePlayer coach in allCoaches)
            {
                if (playerIdList.Contains(coach.playerId))
                {
                    // New arbiters start as plain arbiters with every permission off and no
                    // tables, and their rows are appended unsorted.
                    TournamentArbiter arbiter = new TournamentArbiter()
                    {
                        arbiterType = (int)ArbiterType.ARBITER,
                        fbId = coach.fbId,
                        name = coach.name,
                        playerId = coach.playerId,
                        profilePicType = coach.profilePicType,
                        gameReschedule = false,
                        joinArbiterCall = false,
                        passwordReset = false,
                        respondToUsers = false,
                        manageArbiters = false,
                        managePlayers = false,
                        tablesToMonitor = null
                    };

                    SingleArbiterSelectionView arbiterView = CreateArbiterView();
                    arbiterView.SetData(arbiter, showTablesToMonitor, arbiterTypeChangeCallback, deleteArbiterCallback);
                    arbiterViewList.Add(arbiterView);
                }
            }
        }, false, "Add", "Add Arbiters");
        addParticipantsPopup.showPopup();
    }

    public List<TournamentArbiter> ArbiterList
    {
        get
        {
            List<TournamentArbiter> arbiterList = new List<TournamentArbiter>();
            foreach(SingleArbiterSelectionView viewHolder in arbiterViewList)
            {
                arbiterList.Add(viewHolder.Arbiter);
            }
            // Sorting here makes the output order independent of the order in which rows were
            // added.
            arbiterList.Sort(Utilities.SortArbiters);
            return arbiterList;
        }
    }
}
