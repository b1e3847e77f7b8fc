/*
 * Lays out one tournament certificate, either for a single player or for a whole team, on top of
 * the BaseCertificateHolder fields. The first SetData stores the tournament and its info and must
 * come first, because the other two read them. The team SetData builds a prize item that carries
 * the team's name and score and passes it to the individual SetData, then replaces the single
 * profile picture with a grid of team-member rows. The individual SetData positions the text,
 * picks the organiser branding, awards and wording, and calls setSponsorers last, since that step
 * appends to the sponsor text and reads the signature name that comes before it.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentCertificateHolder : BaseCertificateHolder
{
    /// <summary>
    /// The TEAM_ values are used for an individual certificate of a team member: the name and score
    /// move and the certificate text image is smaller, which leaves room for the "of team" line.
    /// </summary>
    private const int TEAM_PLAYER_NAME_Y = 70;
    private const int TEAM_SCORE_Y = -50;
    
    private const int NON_TEAM_PLAYER_NAME_Y = 20;
    private const int NON_TEAM_SCORE_Y = -45;
    
    private const int TEAM_CERTIFICATE_TEXT_Y = 115;
    private const float TEAM_CERTIFICATE_SCALE = 0.5f;
    private const int NON_TEAM_CERTIFICATE_TEXT_Y = 100;
    private const float NON_TEAM_CERTIFICATE_TEXT_SCALE = 0.65f;

    [SerializeField] private Image individualSponsorLogo;
    
    [SerializeField] private GameObject teamProfilesHolder;
    [SerializeField] private List<CertificateTeamPlayer> teamPlayerList;

    [SerializeField] private GameObject multiSponsorWindow;
    [SerializeField] private List<Image> sponsorLogoList;

    [SerializeField] private GameObject certifyThatText;
    [SerializeField] private Image certificateTextImage;
    [SerializeField] private TextMeshProUGUI teamNameText;

    /// <summary>
    /// Stored so GetName can include the category.
    /// </summary>
    private string categoryName = "";

    private TournamentItem tournamentItem;
    private TournamentPlayer tournamentPlayer;
    /// <summary>
    /// Remembers the photo option, so a later SetData shows or hides the profile picture to match.
    /// </summary>
    private bool showPhoto = true;
    
    public TournamentInfo TournamentInfo { get; private set; }
    
    /// <summary>
    /// Must be called before either of the other SetData overloads, which read tournamentItem and
    /// TournamentInfo.
    /// </summary>
    public void SetData(TournamentItem tournament, TournamentInfo tournamentInfo, CommonUtils.GenericCallback clickCallback)
    {
        onClickCallback = clickCallback;
        tournamentItem = tournament;
        TournamentInfo = tournamentInfo;
    }

    public void SetData(TournamentTeam team, List<PrizeItem> teamPrizesList)
    {
        //Here we find the prize item of the first player in c_vc for the Team Certificate
        PrizeItem myPrizeItem = null;
        // The certificate takes its category and award from the prize of the player in c_vc[0], so
        // c_vc must have at least one entry. If no prize matches, the holder keeps what it showed
        // before.
        foreach (PrizeItem item in teamPrizesList)
        {
            if (team.c_vc[0] == item.player.playerId)
            {
                myPrizeItem = item;
                break;
            }
        }

        if (myPrizeItem != null)
        {
            // This copy keeps the award fields but swaps in the team's name, standing and points.
            // playerId keeps its default 0, so the profile picture download in the next call is
            // skipped.
            PrizeItem prizeItem = new PrizeItem
            {
                cashPrize = myPrizeItem.cashPrize, certificate = myPrizeItem.certificate,
                goodiesImage = myPrizeItem.goodiesImage, goodiesName = myPrizeItem.goodiesName,
                position = myPrizeItem.position, trophy = myPrizeItem.trophy,

                player = new TournamentPlayer
                {
                    categoryName = myPrizeItem.player.categoryName, currentStanding = team.currentStanding,
                    name = team.teamName, points = team.points
                }
            };

            // Passing false selects the plain layout. This call shows the single profile picture
            // and hides the team grid, so the next two lines must follow it to reverse that for a
            // team.
            SetData(myPrizeItem.player.categoryName.categoryName, prizeItem, false);

            //Setting up individual profile details for all team members
            profilePicHolder.SetActive(false);
            teamProfilesHolder.SetActive(true);
            int playerCount = team.players.Count;
            int teamPlayerCount = teamPlayerList.Count;

            //Update the existing ones
            int minPlayerCount = playerCount < teamPlayerCount ? playerCount : teamPlayerCount;
            for (int i = 0; i < minPlayerCount; i++)
            {
                // Rows are filled from teamPrizesList by the same index as team.players, so that
                // list needs an entry for each player up to playerCount.
                teamPlayerList[i].SetData(teamPrizesList[i], team.c_vc);
            }

            //Here, if the Team Players count is more than originally instantiated, we instantiate more here
            for (int i = teamPlayerCount; i < playerCount; i++)
            {
                // Clones of row 0 go under the same parent, and adding them to the list lets later
                // calls reuse them.
                CertificateTeamPlayer temp = Instantiate(teamPlayerList[0], teamPlayerList[0].transform.parent, false);
                temp.SetData(teamPrizesList[i], team.c_vc);
                teamPlayerList.Add(temp);
            }
            
            //Here, if the Team Members listed are more than the passed players, then we will hide the extra ones
            for (int i = playerCount; i < teamPlayerCount; i++)
            {
                teamPlayerList[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetData(string prizeCategoryName, PrizeItem prizeItem, bool isIndividualCertificate, string teamName = "")
    {
        // The team-member layout is used only for an individual certificate with a non-empty team
        // name. A team certificate arrives with false and gets the plain layout.
        if (isIndividualCertificate && teamName.Length > 0)
        {
            certifyThatText.SetActive(false);
            teamNameText.gameObject.SetActive(true);
            teamNameText.text = $"of {teamName}";
            
            certificateTextImage.transform.localScale = new Vector3(TEAM_CERTIFICATE_SCALE, TEAM_CERTIFICATE_SCALE);
            certificateTextImage.transform.SetYPos(TEAM_CERTIFICATE_TEXT_Y);
            nameText.transform.SetYPos(TEAM_PLAYER_NAME_Y);
            scoreHolder.SetYPos(TEAM_SCORE_Y);
        }
        else
        {
            certifyThatText.SetActive(true);
            teamNameText.gameObject.SetActive(false);
            
            certificateTextImage.transform.localScale = new Vector3(NON_TEAM_CERTIFICATE_TEXT_SCALE, NON_TEAM_CERTIFICATE_TEXT_SCALE);
            certificateTextImage.transform.SetYPos(NON_TEAM_CERTIFICATE_TEXT_Y);
            nameText.transform.SetYPos(NON_TEAM_PLAYER_NAME_Y);
            scoreHolder.SetYPos(NON_TEAM_SCORE_Y);
        }
        
        // Restores the single-picture view for whatever photo option was chosen last; the team
        // SetData overrides this afterwards.
        profilePicHolder.SetActive(showPhoto);
        teamProfilesHolder.SetActive(false);
        // The organiser from TournamentInfo is also used in the wording below, even when a private
        // tournament shows academy branding.
        TournamentOrganiser organiserInfo = TournamentInfo.organiser;
        
        categoryName = prizeCategoryName;
        tournamentPlayer = prizeItem.player;
        
        nameText.text = tournamentPlayer.name;
        titleText.text = tournamentItem.name;
        
        // Only real player ids trigger a download; the team copy built above has id 0.
        if (tournamentPlayer.playerId > 0)
        {
            ImageHandler.Instance.DownloadProfilePic(tournamentPlayer.playerId, tournamentPlayer.fbId, 
                tournamentPlayer.profilePicType, profilepic, true, true);
        }
        
        //Set Tournament Organiser
        if (tournamentItem.isPrivate)
        {
            setMyAcademyOrganiser();
        }
        else
        {
            // Organiser id 0 uses the built-in signature and logo sprites; any other id downloads
            // that organiser's images.
            if (organiserInfo.id == 0)
            {
                setChessEraOrganiser();
            }
            else
            {
                setNonChessEraOrganiser(organiserInfo);
            }
        }
        
        hideAllGoodies();
        int totalRounds = tournamentPlayer.categoryName.totalRounds;
        rank.text = $": {prizeItem.position}";
        // Shows points out of the category's round count, e.g. 5 points in a 7-round category
        // gives ": 5 / 7".
        score.text = $": {tournamentPlayer.points} / {totalRounds}";

        //Setting up awards
        if (prizeItem.position <= 3)
        {
            trophies[prizeItem.position - 1].SetActive(true);
        }
        else
        {
            if (prizeItem.cashPrize <= 0)
            {
                bronzeMedal.SetActive(true);
            }
            else if (prizeItem.position < 10)
            {
                goldMedal.SetActive(true);
                goldMedalRankText.text = prizeItem.position.ToString();
            }
            else
            {
                silverMedal.SetActive(true);
                silverMedalRankText.text = prizeItem.position.ToString();
            }
        }

        string certificateString = "in the Online Chess Tournament "; 
        DateTime startDate =  Utilities.ConvertJavaDateToDateTime(tournamentItem.startDate);
        DateTime endDate = Utilities.ConvertJavaDateToDateTime(tournamentItem.endDate);

        certificationText.text = $"{certificateString}{categoryName} Category, organized by <b>{organiserInfo.name}</b>";
        // The association clause is added only when the organiser id is not 0.
        certificationText.text += $"{(organiserInfo.id != 0 ? " in association with <b>'Chess Era'</b>" : "")} held ";
        
        // A single "on" date is used when start and end share day and month; otherwise a "from …
        // to …" range is written, both in "dd MMMM, yyyy" form.
        if (startDate.Day == endDate.Day && startDate.Month == endDate.Month)
        {
            certificationText.text += $"on {startDate:dd MMMM, yyyy}.";
        }
        else
        {
            certificationText.text += $"from {startDate:dd MMMM, yyyy} to {endDate:dd MMMM, yyyy}.";
        }
    }

    /// <summary>
    /// The built-in branding uses bundled sprites, so the sizes can be set right away;
    /// setSponsorers gets true to skip the centre sign and the default-logo fallback.
    /// </summary>
    private void setChessEraOrganiser()
    {
        organiserSign.sprite = garreviaSign;
        organiserSign.SetNativeSize(200,70);
            
        organiserLogo.sprite = chessEraLogo;
        organiserSignName.text = TournamentInfo.garreviaName;
        organiserLogo.SetNativeSize(150,140);
            
        sponsoredText.text = $"Organized by <b>Chess Era</b>\n";
            
        setSponsorers(true);
    }

    private void setNonChessEraOrganiser(TournamentOrganiser organiser)
    {
        // The images arrive asynchronously, so each native-size call waits in the download
        // callback until its sprite is set.
        ImageHandler.Instance.DownloadOrganiserImage(organiser.id, ImageHandler.OrganiserImage.Signature, organiserSign,
            (data) =>
            {
                organiserSign.SetNativeSize(200, 70);
            }, true);
                
        ImageHandler.Instance.DownloadOrganiserImage(organiser.id, ImageHandler.OrganiserImage.Logo, organiserLogo, 
            (data) =>
            {
                organiserLogo.SetNativeSize(150, 140);
            }, true);

        // The signature name must be set before setSponsorers, which searches this text to decide
        // whether to show the centre sign.
        organiserSignName.text = $"<color=#403E3A><b><size=22>{organiser.personName}</size></b></color>\n" +
                                 $"<color=#661913><size=17>{organiser.designation}\n{organiser.extraInfo}</size></color>";
                
        sponsoredText.text = $"Organized by <b>{organiser.name}</b>\n";
               
        setSponsorers(false);
    }

    private void setMyAcademyOrganiser()
    {
        // A private tournament takes its branding from the current institution in GlobalData, not
        // from the tournament's organiser data.
        Institution institution = GlobalData.Instance.CurrentInstitution;
        ImageHandler.Instance.DownloadAcademyLogo((sprite) =>
        {
            organiserLogo.sprite = sprite;
            organiserLogo.SetNativeSize(150, 140);
        }, true);
                
        ImageHandler.Instance.DownloadSignature((sprite) =>
        {
            organiserSign.sprite = sprite;
            organiserSign.SetNativeSize(200, 70);
        });
        
        organiserSignName.text = $"<color=#403E3A><b><size=22>{institution.headName}</size></b></color>\n" +
                                 $"<color=#661913><size=17>{institution.headDesignation}\n{institution.institutionName}</size></color>";
                
        sponsoredText.text = $"Organized by <b>{institution.institutionName}</b>\n";
               
        setSponsorers(false);
    }

    /// <summary>
    /// Appends to sponsoredText, so callers set the "Organized by" line first. It starts by hiding
    /// every sponsor image, so nothing from an earlier certificate stays visible.
    /// </summary>
    private void setSponsorers(bool isChessEraOrganiser)
    {
        individualSponsorLogo.gameObject.SetActive(false);
        multiSponsorWindow.SetActive(false);

        if (sponsorLogoList != null)
        {
            foreach (Image image in sponsorLogoList)
            {
                image.gameObject.SetActive(false);
            }
        }

        //We show the generic chess era image if organiser is other and hosted without any sponsor or with more
        //than one sponsor
        if (!isChessEraOrganiser && (TournamentInfo.sponsorers.Count > 1 || TournamentInfo.sponsorers.Count == 0))
        {
            individualSponsorLogo.sprite = chessEraLogo;
            individualSponsorLogo.gameObject.SetActive(true);
            individualSponsorLogo.SetNativeSize(150,140);
        }
        else if (TournamentInfo.sponsorers.Count == 1)
        {
            ImageHandler.Instance.DownloadOrganiserImage(TournamentInfo.sponsorers[0].id, 
                ImageHandler.OrganiserImage.Logo, individualSponsorLogo,
                (data) =>
                {
                    individualSponsorLogo.gameObject.SetActive(true);
                    individualSponsorLogo.SetNativeSize(150,140);
                }, true);
        }

        if (TournamentInfo.sponsorers.Count > 0)
        {
            // The multi-sponsor window opens only for two or more sponsors, and the loop below
            // reads that state to decide whether to download each logo.
            multiSponsorWindow.SetActive(TournamentInfo.sponsorers.Count > 1);
            
            string sponsorerNames = "";
            int sponsorerCount = TournamentInfo.sponsorers.Count;

            for (int i = 0; i < sponsorerCount; i++)
            {
                TournamentOrganiser organiser = TournamentInfo.sponsorers[i];
                sponsorerNames += $"{organiser.name}, ";
                
                if (multiSponsorWindow.activeSelf)
                {
                    // The logo for sponsor i goes into sponsorLogoList[i], so that list needs at
                    // least as many images as there are sponsors.
                    ImageHandler.Instance.DownloadOrganiserImage(organiser.id, ImageHandler.OrganiserImage.Logo, sponsorLogoList[i],
                        (destination) =>
                        {
                            Image sponsorImage = (Image)destination;
                            sponsorImage.gameObject.SetActive(true);
                            sponsorImage.SetNativeSize(140, 100);
                        }, true);
                }
            }
            
            // Drops the trailing ", ", e.g. "X, Y, " gives "Sponsored by X, Y".
            sponsoredText.text += $"Sponsored by <b>{sponsorerNames.Substring(0, sponsorerNames.Length - 2)}</b>";
        }

        //We show the GarreviaPriderex sign on Non-Chess Era Certificates without a sponsor window.
        //We don't show GarreviaPriderex on GarreviaPriderex certificates because it is already on Organiser Sign
        centerGarreviaSign.SetActive(
            !isChessEraOrganiser && 
            !multiSponsorWindow.activeSelf && 
            !organiserSignName.text.ToLower().Contains("priderex")
        );
    }

    public override void SetImageOptions(bool selectedPhoto)
    {
        // While the team grid is showing, the single picture stays hidden; the option goes to each
        // member row instead.
        if (!teamProfilesHolder.activeSelf)
        {
            profilePicHolder.SetActive(selectedPhoto);
        }

        showPhoto = selectedPhoto;
        foreach (CertificateTeamPlayer player in teamPlayerList)
        {
            player.ShowPhoto(showPhoto);
        }
    }

    /// <summary>
    /// Built from the player name, the tournament title and the category, all from the most recent
    /// SetData.
    /// </summary>
    public override string GetName => $"{tournamentPlayer.name}_{titleText.text}_{categoryName}";
}
