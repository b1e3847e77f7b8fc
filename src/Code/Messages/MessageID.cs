/*
 * Defines integer codes that identify kinds of messages, plus a set of coaching message classes
 * that carry those codes. The codes are grouped into numeric blocks by feature. The leading digits
 * mark the block and the trailing digits count up from 1 within it, so 1100092 is the 92nd code of
 * the 11xxxxx block. Each message class passes the fixed values -1L, 1 and an empty string to its
 * base constructor, together with its own constant from MessageIDConstants. AppendCoachingTask and
 * AssignCoachingTask have identical members and differ only in the constant they pass. Composite
 * messages nest other message objects, and list and object properties are never initialised here,
 * so they stay null until a caller sets them.
 */
using System.Collections.Generic;
using Abstraction;

namespace Messages
{
    //Don't Change the Value
    public class MessageIDConstants
    {
        /// <summary>
        /// The 900001 block lies below every other block, so these three are the only six-digit
        /// codes. The password request and response take consecutive numbers, and SUPPORTREQUEST
        /// has no response code next to it.
        /// </summary>
        public const int FORGOTPASSWORDREQUEST = 900001;
        public const int FORGOTPASSWORDRESPONSE = 900002;
        public const int SUPPORTREQUEST = 900003;

        //Common 
        public const int HEARTBEAT = 1000001;
        /// <summary>
        /// The Common block holds only 1000001 through 1000004. A code appended here would be
        /// 1000005, which stays clear of the 1100001 block that follows.
        /// </summary>
        public const int VALIDATESESSION   = 1000002;
        public const int DOWNTIME          = 1000003;
        public const int MULTIPLELOGIN  = 1000004;

        /// <summary>
        /// The 11xxxxx block has no heading comment but runs without gaps from 1100001 to 1100092.
        /// Request and response pairs mostly take consecutive numbers, such as 1100006 and 1100007.
        /// Standalone payload codes such as DEVICEDETAILS and INSTITUTION sit between those pairs.
        /// </summary>
        public const int LOGINREQUEST = 1100001;
        public const int SOCIALLOGIN = 1100002;
        public const int DEVICEDETAILS = 1100003;
        public const int LOGINRESPONSE = 1100004;
        public const int INSTITUTION = 1100005;
        public const int MYINSTITUTIONSREQUEST = 1100006;
        public const int MYINSTITUTIONSRESPONSE = 1100007;
        public const int UPDATEPASSWORDREQUEST = 1100008;
        public const int UPDATEPASSWORDRESPONSE = 1100009;
        public const int REGKEY = 1100010;
        public const int CURRENTGAMEINFO = 1100011;
        public const int ABFEATURES = 1100012;
        public const int AVAILABLEGAMETYPESREQUEST = 1100013;
        public const int AVAILABLEGAMETYPESRESPONSE = 1100014;
        public const int GAMETIME = 1100015;
        public const int GAMETYPEDATA = 1100016;
        public const int APPUPGRADE = 1100017;
        public const int USERPREFERENCES = 1100018;
        public const int MYPROFILE = 1100019;
        public const int PROFILEINFOREQUEST = 1100020;
        public const int PROFILEINFORESPONSE = 1100021;
        public const int MYSTOREPACKAGE = 1100022;
        public const int SEASONDETAILS = 1100023;
        public const int WINRATIOSTATISTICS = 1100024;
        public const int UPDATEPROFILE = 1100025;
        public const int UPDATEPROFILERESPONSE = 1100026;
        public const int GAMEFORMATSTATISTICS = 1100027;
        public const int PLAYERSTATISTICSREQUEST = 1100028;
        public const int PLAYERSTATISTICSRESPONSE = 1100029;
        public const int LOBBYPLAYER = 1100030;
        public const int LEADERBOARDREQUEST = 1100031;
        public const int LEADERBOARDRESPONSE = 1100032;
        public const int STOREITEM = 1100033;
        public const int SINGLESTOREPACKAGE = 1100034;
        public const int STOREREQUEST = 1100035;
        public const int STORERESPONSE = 1100036;
        public const int SENDAVAILABILITYTYPE = 1100037;
        public const int BASICPLAYERPROFILE = 1100038;
        public const int GETSINGLEPLAYERPROFILE = 1100039;
        public const int SINGLEPLAYERPROFILE = 1100040;
        /// <summary>
        /// FETCHUSERDETAILSREQUEST and FETCHUSERRESPONSE take the consecutive numbers 1100041 and
        /// 1100042, even though their names do not share the same stem.
        /// </summary>
        public const int FETCHUSERDETAILSREQUEST= 1100041;
        public const int FETCHUSERRESPONSE = 1100042;
        public const int PLAYERLISTREQUEST = 1100043;
        public const int PLAYERLISTRESPONSE = 1100044;
        public const int CREATEUSERREQUEST= 1100045;
        public const int CREATEUSERRESPONSE = 1100046;
        public const int DELETEUSERREQUEST= 1100047;
        public const int DELETEUSERRESPONSE = 1100048;
        public const int ALLINSTITUTIONREQUEST= 1100049;
        public const int ALLINSTITUTIONRESPONSE = 1100050;
        public const int SOCIALREGISTRATIONCONFIRM = 1100051;
        public const int SOCIALREGISTRATIONCONFIRMRESPONSE = 1100052;
        public const int SEASONENDREQUEST= 1100053;
        public const int SEASONENDRESPONSE = 1100054;
        /// <summary>
        /// PUZZLERATINGCALCULATION and the homework codes after it live in this block rather than
        /// in the 13xxxxx puzzle block. Look up a code by its numeric value, not by the heading it
        /// seems to belong under.
        /// </summary>
        public const int PUZZLERATINGCALCULATION = 1100055;
        public const int HOMEWORKSTATISTICSITEMDETAILS = 1100056;
        public const int HOMEWORKSTATISTICSITEM = 1100057;
        public const int HOMEWORKDATARANGE = 1100058;
        public const int UPDATEHOMEWORKSTATISTICSITEMS = 1100059;
        public const int UPDATEMYHOMEWORKDATA = 1100060;
        public const int UPDATEMYHOMEWORKDATARESPONSE = 1100061;
        public const int GETMYHOMEWORKDETAILS = 1100062;
        public const int MYHOMEWORKDETAILSRESPONSE = 1100063;
        public const int HOMEWORKSTATISTICSREQUEST = 1100064;
        public const int HOMEWORKSTATISTICSRESPONSE = 1100065;
        public const int ONLINEUSERLIST = 1100066;
        public const int ONLINESTATUSCHANGE = 1100067;
        public const int STATEDETAILS = 1100068;
        public const int STATELISTREQUEST = 1100069;
        public const int STATELISTRESPONSE = 1100070;
        public const int MYRATINGREQUEST = 1100071;
        public const int MYRATINGRESPONSE = 1100072;
        public const int APPRATINGUPDATEREQUEST = 1100073;
        public const int APPRATINGUPDATERESPONSE = 1100074;
        public const int USERDETAILTOSENDMESSAGE = 1100075;
        public const int GETALLUSERDETAILSTOSENDMESSAGE = 1100076;
        public const int ALLUSERDETAILSTOSENDMESSAGE = 1100077;
        public const int USERDETAILTOUPDATETOURNAMENT = 1100078;
        public const int GETTOURNAMENTUPDATEUSERDETAILS = 1100079;
        public const int TOURNAMENTUPDATEUSERDETAILSLIST = 1100080;
        public const int NUMBERSAVESTATUS = 1100081;
        public const int UPDATENUMBERSAVESTATUS = 1100082;
        public const int ACCEPTEDTERMSANDCONDITIONS = 1100083;
        /// <summary>
        /// This reset pair at 1100084 and 1100085 is separate from the forgot-password pair at
        /// 900001 and 900002 and from the update pair at 1100008 and 1100009. Each number
        /// identifies its own message kind.
        /// </summary>
        public const int RESETPASSWORDREQEST = 1100084;
        public const int RESETPASSWORDRESPONSE = 1100085;
        public const int VIDEOOPTIONREQUEST = 1100086;
        public const int VIDEOOPTIONRESPONSE = 1100087;
        public const int DELETEACCOUNTREQUEST = 1100088;
        public const int DELETEACCOUNTRESPONSE = 1100089;
        public const int CHESSENGINEREQUEST = 1100090;
        public const int CHESSENGINERESPONSE = 1100091;
        /// <summary>
        /// 1100092 is the highest code in this block, and unlike most entries near it, it has no
        /// response code next to it.
        /// </summary>
        public const int UPDATEMYINSTITUTION = 1100092;


        //Chat Group
        public const int SINGLECHAT = 1200001;
        /// <summary>
        /// Chat codes run from 1200001 to 1200025 with no gaps. Item codes such as SINGLECHAT and
        /// CHATGROUP sit among the request codes.
        /// </summary>
        public const int SENDCHAT = 1200002;
        public const int CHATLIST = 1200003;
        public const int CHATGROUPLIST = 1200004;
        public const int CHATGROUP = 1200005;
        public const int REQUESTCHATS = 1200006;
        public const int REQUESTCHATGROUP = 1200007;
        public const int REQUESTGROUPCHATS = 1200008;
        public const int PLAYERCHAT = 1200009;
        public const int CHATGAMELINK = 1200010;
        public const int CHATGAMETEMPLATE = 1200011;
        public const int ADDUSERTOGROUP = 1200012;
        public const int MAKEUSERADMIN = 1200013;
        public const int REMOVEUSERADMIN = 1200014;
        public const int EXITGROUP = 1200015;
        public const int REMOVEUSERFROMGROUP = 1200016;
        public const int INITIATESINGLECHAT = 1200017;
        public const int CREATEGROUP = 1200018;
        public const int BROADCASTNEWGAMEREQUEST = 1200019;
        public const int GETALLMYACADEMYGROUPS = 1200020;
        public const int GOTALLMYACADEMYGROUPS = 1200021;
        /// <summary>
        /// CHANGEGROUPNAMEREQ has no response code beside it, while the dissolve request at 1200023
        /// is paired with 1200024.
        /// </summary>
        public const int CHANGEGROUPNAMEREQ = 1200022;
        public const int DISSOLVECHATGROUPREQ = 1200023;
        public const int DISSOLVECHATGROUPRES = 1200024;
        public const int UPDATEUSERBATCHES = 1200025;

        //Puzzle
        public const int PUZZLE = 1300001;
        /// <summary>
        /// Puzzle codes run from 1300001 to 1300028. Most requests are followed directly by their
        /// response, but the last three entries break that order.
        /// </summary>
        public const int PUZZLEVARIATION = 1300002;
        public const int PUZZLELINK = 1300003;
        public const int PUZZLELISTREQUEST = 1300004;
        public const int PUZZLELISTRESPONSE = 1300005;
        public const int COMPLETEDPUZZLELISTREQUEST = 1300006;
        public const int COMPLETEDPUZZLELISTRESPONSE = 1300007;
        public const int SOLVEPUZZLEREQUEST = 1300008;
        public const int SOLVEPUZZLERESPONSE = 1300009;
        public const int PUZZLEVARIATIONSUBMITREQUEST = 1300010;
        public const int PUZZLEVARIATIONSUBMITRESPONSE= 1300011;
        public const int POSTPUZZLE= 1300012;
        public const int POSTPUZZLERESPONSE= 1300013;
        public const int PLAYERPUZZLE= 1300014;
        public const int SUBMITTEDPUZZLEVARIATION= 1300015;
        public const int DISCUSSPUZZLEREQUEST= 1300016;
        public const int DISCUSSPUZZLERESPONSE= 1300017;
        public const int PUZZLEPARTICIPANTS= 1300018;
        public const int PUZZLECHAT= 1300019;
        public const int PUZZLECHATLIST= 1300020;
        public const int SENDPUZZLECHAT= 1300021;
        public const int SENDPUZZLECHATVARIATION= 1300022;
        public const int STARTPUZZLEDISCUSSIONREQUEST= 1300023;
        public const int ENDDISCUSSIONREQUEST= 1300024;
        public const int ENDDISCUSSIONRESPONSE= 1300025;
        /// <summary>
        /// VALIDATEPUZZLEMOVE at 1300026 and VALIDATEPUZZLEMOVERESPONSE at 1300028 are split by
        /// NEWPUZZLESUBMISSION at 1300027. A matching response is therefore not always the next
        /// number.
        /// </summary>
        public const int VALIDATEPUZZLEMOVE = 1300026;
        public const int NEWPUZZLESUBMISSION = 1300027;
        public const int VALIDATEPUZZLEMOVERESPONSE = 1300028;

        //Game
        public const int GAMESTART = 1400001;
        /// <summary>
        /// Game codes fill 1400001 to 1400053 and then continue into the 15xxxxx block below, which
        /// has no heading of its own.
        /// </summary>
        public const int BOARDSETUP = 1400002;
        public const int PLAYERLIST = 1400003;
        public const int PLAYERGAME = 1400004;
        public const int CURRENTBOARDSTATE = 1400005;
        public const int MAKEMOVEREQUEST = 1400006;
        public const int MAKEMOVERESPONSE = 1400007;
        public const int GAMEENDREQUEST = 1400008;
        public const int GAMEENDRESPONSE = 1400009;
        public const int SENDMOVESUGGESTION = 1400010;
        public const int SENDGAMEENDSUGGESTION = 1400011;
        public const int SENDGAMECHAT = 1400012;
        public const int GAMECHATLIST = 1400013;
        public const int GAMECHAT = 1400014;
        public const int CHATVOTEREQUEST = 1400015;
        public const int CHATVOTERESPONSE = 1400016;
        public const int GAMEEND = 1400017;
        public const int PLAYERJOIN = 1400018;
        public const int LOBBYREQUEST = 1400019;
        public const int LOBBYRESPONSE = 1400020;
        public const int PLAYERJOINFAILURE = 1400021;
        public const int WATCHWAR = 1400022;
        public const int UNWATCHWAR = 1400023;
        public const int TOURNAMENTGAMEINFO = 1400024;
        public const int TIMESYNC = 1400025;
        public const int APPSWITCH = 1400026;
        public const int CHECKREMOTEAPPS = 1400027;
        /// <summary>
        /// The arbiter call codes take 1400028 through 1400051, a run inside the game block. The
        /// predefined arbiter message codes sit in the tournament block instead, at 1600044 to
        /// 1600046.
        /// </summary>
        public const int ARBITERCALLREQUEST = 1400028;
        public const int ARBITERCALLRESPONSE = 1400029;
        public const int ONGOINGARBITERCALL = 1400030;
        public const int ARBITERCALLHISTORY = 1400031;
        public const int ARBITERCALLBOARDHISTORY = 1400032;
        public const int ARBITERCALLINGANOTHERARBITER = 1400033;
        public const int ARBITERMESSAGERESPOND = 1400034;
        public const int ARBITERCALLJOINREQUEST = 1400035;
        public const int ARBITERCALLJOINFAILURE = 1400036;
        public const int ARBITERCALLPOPUP = 1400037;
        public const int ARBITERMOVESELECT = 1400038;
        public const int ARBITERRESOLUTIONSELECTION = 1400039;
        public const int ARBITERMUTE = 1400040;
        public const int ARBITERTAKECONTROL = 1400041;
        public const int ARBITERLEAVECALL = 1400042;
        public const int ARBITERENDCALL = 1400043;
        public const int ARBITERCALLSTATEREQUEST = 1400044;
        public const int CURRENTARBITERCALLSTATE = 1400045;
        public const int ARBITERCALLREJOINREQUEST = 1400046;
        public const int COMPLETEDCALLIDLIST = 1400047;
        public const int GETARBITERCALLHISTORY = 1400048;
        public const int ARBITERCALLHISTORYRESPONSE = 1400049;
        public const int CANCELARBITERCALLREQUEST = 1400050;
        public const int CANCELARBITERCALLRESPONSE = 1400051;
        /// <summary>
        /// ENABLEBERSERK and BERSERKENABLEDPLAYERS are the last codes of the 14xxxxx block, and
        /// 1400053 is the highest value before the jump to 1500001.
        /// </summary>
        public const int ENABLEBERSERK = 1400052;
        public const int BERSERKENABLEDPLAYERS = 1400053;
        /// <summary>
        /// MYWARSREQUEST starts the 15xxxxx block at 1500001 without a separate heading. Codes up
        /// to GAMEFAILURE are listed under the Game heading but carry a different leading block
        /// number.
        /// </summary>
        public const int MYWARSREQUEST = 1500001;
        public const int MYWARSRESPONSE = 1500002;
        public const int GAMELINK = 1500003;
        public const int GAMETEMPLATE = 1500004;
        public const int NEWGAMECREATIONREQUEST = 1500005;
        public const int NEWGAMECREATIONRESPONSE = 1500006;
        public const int ACCEPTGAME = 1500007;
        public const int ACCEPTGAMERESPONSE = 1500008;
        public const int PLAYERGAMELOBBY = 1500009;
        public const int CANCELNEWGAMEREQUEST = 1500010;
        public const int CANCELNEWGAMERESPONSE = 1500011;
        public const int WITHDRAWGAMEJOINREQUEST = 1500012;
        public const int WITHDRAWGAMEJOINRESPONSE = 1500013;
        public const int COMPLETEDGAMEINFOREQUEST = 1500014;
        public const int COMPLETEDGAMEINFORESPONSE = 1500015;
        public const int ALLMYTMTGAMESREQUEST    = 1500016;
        public const int ALLMYTMTGAMESRESPONSE   = 1500017;
        public const int ALLTMTROUNDGAMESREQUEST    = 1500018;
        public const int ALLTMTROUNDGAMESRESPONSE   = 1500019;
        public const int PRACTICEGAMEREQUEST        = 1500020;
        public const int PRACTICEGAMERESPONSE       = 1500021;
        /// <summary>
        /// The run from 1500022 to 1500035 mixes payload codes with four request and response pairs
        /// at 1500028 to 1500035. APPSWITCHDATA and REMOTEAPPDATA also sit inside this run, at
        /// 1500025 and 1500026.
        /// </summary>
        public const int TOURNAMENTCHEATDETECTION   = 1500022;
        public const int ROUNDCHEATDETECTION        = 1500023;
        public const int PLAYERROUNDCHEATDETECTION  = 1500024;
        public const int APPSWITCHDATA              = 1500025;
        public const int REMOTEAPPDATA              = 1500026;
        public const int PLAYERGAMECHEATDETECTION   = 1500027;
        public const int FULLTOURNAMENTCHEATREQUEST   = 1500028;
        public const int FULLTOURNAMENTCHEATRESPONSE  = 1500029;
        public const int TOURNAMENTROUNDCHEATREQUEST  = 1500030;
        public const int TOURNAMENTROUNDCHEATRESPONSE = 1500031;
        public const int TOURNAMENTPLAYERCHEATREQUEST  = 1500032;
        public const int TOURNAMENTPLAYERCHEATRESPONSE = 1500033;
        public const int PLAYERGAMEDETAILEDCHEATREQUEST = 1500034;
        public const int PLAYERGAMEDETAILEDCHEATRESPONSE = 1500035;
        /// <summary>
        /// GAMEFAILURE at 1500036 is the highest code in the 15xxxxx block, so a new code appended
        /// here would take 1500037.
        /// </summary>
        public const int GAMEFAILURE                    = 1500036;
        //Tournament
        public const int TOURNAMENTLISTREQUEST        = 1600001;
        /// <summary>
        /// Tournament codes form one run from 1600001 to 1600094, broken only by blank lines in the
        /// listing. The blank lines reserve no numbers: 1600021 is followed directly by 1600022.
        /// </summary>
        public const int TOURNAMENTLISTRESPONSE       = 1600002;
        public const int TOURNAMENTGAMETEMPLATE       = 1600003;
        public const int TOURNAMENTITEM               = 1600004;
        public const int TOURNAMENTINFO               = 1600005;
        public const int TOURNAMENTLOBBYREQUEST       = 1600006;
        public const int TOURNAMENTLOBBYRESPONSE      = 1600007;
        public const int TOURNAMENTPLAYER             = 1600008;
        public const int TIMESLOT                     = 1600009;
        public const int PAIRINGLISTREQUEST           = 1600010;
        public const int PAIRINGLISTRESPONSE          = 1600011;
        public const int PAIRINGITEM                  = 1600012;
        public const int TOURNAMENTTEAM               = 1600013;
        public const int TOURNAMENTTEAMLIST           = 1600014;
        public const int TOURNAMENTLEADERBOARDREQUEST = 1600015;
        public const int TOURNAMENTLEADERBOARDRESPONSE= 1600016;
        public const int TOURNAMENTPRIZEINFOLIST      = 1600017;
        public const int PRIZECATEGORY                = 1600018;
        public const int PRIZEITEM                    = 1600019;
        public const int AVAILABLETIMESLOTREQUEST     = 1600020;
        public const int AVAILABLETIMESLOTRESPONSE    = 1600021;

        public const int TIMESLOTCHANGEREQUEST        = 1600022;
        public const int TIMESLOTCHANGERESPONSE       = 1600023;
        public const int TOURNAMENTRESULTRESPONSE     = 1600024;
        public const int TOURNAMENTCATEGORY           = 1600025;
        public const int TOURNAMENTLEADERBOARDCATEGORY= 1600026;
        public const int TOURNAMENTPAIRINGCATEGORY    = 1600027;
        public const int CANCELTIMESLOTREQUEST        = 1600028;
        public const int CANCELTIMESLOTRESPONSE       = 1600029;

        public const int TOURNAMENTROUNDPAIRING       = 1600030;
        public const int ALLMYROUNDSREQUEST           = 1600031;
        public const int ALLMYROUNDSRESPONSE          = 1600032;
        public const int GETTOURNAMENTITEM            = 1600033;
        public const int TOURNAMENTRESULTUPDATE       = 1600034;
        public const int TOURNAMENTORGANISER          = 1600035;
        public const int TMTPLAYERROUNDSREQUEST       = 1600036;
        public const int TMTPLAYERROUNDSRESPONSE      = 1600037;
        public const int TOURNAMENTITEMINFO           = 1600038;
        public const int PLAYERSTOURNAMENTLISTREQUEST = 1600039;
        public const int PLAYERSTOURNAMENTLISTRESPONSE= 1600040;
        public const int TOURNAMENTPLAYERCATEGORYLIST = 1600041;
        public const int LOADTOURNAMENTPLAYERS        = 1600042;
        public const int LOADTOURNAMENTTEAMS          = 1600043;

        /// <summary>
        /// PREDEFINEDARBITERQUESTION is an item code. The two codes after it form the request and
        /// response for the predefined arbiter message list.
        /// </summary>
        public const int PREDEFINEDARBITERQUESTION    = 1600044;
        public const int GETARBITERCALLPREDEFINEDMESSAGES = 1600045;
        public const int ARBITERCALLPREDEFINEDMESSAGES = 1600046;
        public const int GETTOURNAMENTTEAMLIST = 1600047;
        public const int MUTETOURNAMENTPLAYER = 1600048;
        /// <summary>
        /// From 1600049 to 1600060 the codes come in six request and response pairs. Each response
        /// name is built from the request's noun, as with UPLOADTOURNAMENTLEADERBOARD and
        /// TOURNAMENTLEADERBOARDUPLOADRESPONSE.
        /// </summary>
        public const int UPLOADTOURNAMENTLEADERBOARD = 1600049;
        public const int TOURNAMENTLEADERBOARDUPLOADRESPONSE = 1600050;
        public const int UPLOADTOURNAMENTPAIRING = 1600051;
        public const int TOURNAMENTPAIRINGUPLOADRESPONSE = 1600052;
        public const int SETTOURNAMENTROUND = 1600053;
        public const int TOURNAMENTROUNDSETRESPONSE = 1600054;
        public const int REMOVELATESTTOURNAMENTROUND = 1600055;
        public const int LATESTTOURNAMENTROUNDREMOVERESPONSE = 1600056;
        public const int SETTOURNAMENTRESULTS = 1600057;
        public const int TOURNAMENTRESULTSETRESPONSE = 1600058;
        public const int ENDTOURNAMENTWITHRESULTS = 1600059;
        public const int ENDTOURNAMENTRESPONSE = 1600060;
        public const int CATEGORYPRIZELIST = 1600061;
        public const int RESCHEDULETABLEREQUEST = 1600062;
        public const int RESCHEDULETABLERESPONSE = 1600063;
        public const int REMATCHREQUEST = 1600064;
        public const int REMATCHRESPONSE = 1600065;
        public const int GETNONPLAYEDPLAYERS = 1600066;
        public const int NONPLAYEDPLAYERSRESPONSE = 1600067;
        public const int CHANGETABLERESULTREQUEST = 1600068;
        public const int CHANGETABLERESULTDATA = 1600069;
        public const int PAUSEMYGAMESREQUEST = 1600070;
        public const int PAUSEMYGAMESRESPONSE = 1600071;
        public const int TOURNAMENTSETUP = 1600072;
        public const int TOURNAMENTTYPE = 1600073;
        public const int UPDATETOURNAMENTSETUP = 1600074;
        public const int ANNOUNCETOURNAMENTRESULTS = 1600075;
        public const int TOURNAMENTSETUPREQUEST = 1600076;
        public const int TOURNAMENTSETUPRESPONSE = 1600077;
        public const int GETTIMESLOTCHANGEREQUESTREASONS = 1600078;
        public const int TIMESLOTCHANGEREQUESTREASONLIST = 1600079;
        public const int TABLESTOMONITOR = 1600080;
        public const int TOURNAMENTARBITER = 1600081;
        public const int SETARBITERLIST = 1600082;
        public const int CREATETOURNAMENTREQUEST = 1600083;
        public const int CREATETOURNAMENTRESPONSE = 1600084;
        public const int DELETETOURNAMENTREQUEST = 1600085;
        public const int DELETETOURNAMENTRESPONSE = 1600086;
        public const int GETINITIALTOURNAMENTSETUP = 1600087;
        public const int INITIALTOURNAMENTSETUP = 1600088;
        public const int EXCLUDEPLAYERREQUEST = 1600089;
        public const int EXCLUDEPLAYERRESPONSE = 1600090;
        /// <summary>
        /// DOPAIRINGREQUEST at 1600091 has no response code beside it, and the following numbers go
        /// to the category list pair.
        /// </summary>
        public const int DOPAIRINGREQUEST = 1600091;

        /// <summary>
        /// 1600092 and 1600093 are the request and response for the full category list.
        /// LOADPLAYERSAFTERTHEROUNDSTART at 1600094 is the highest tournament code.
        /// </summary>
        public const int GETALLTOURNAMENCATEGORIESREQUEST = 1600092;
        public const int GETALLTOURNAMENTCATEGORIESRESPONSE = 1600093;
        public const int LOADPLAYERSAFTERTHEROUNDSTART = 1600094;

        //File Structure
        public const int FILESTRUCTURENODE           = 1700001;
        /// <summary>
        /// File structure codes use only 1700001 to 1700009: one node item code followed by four
        /// request and response pairs for the structure and for adding, updating and deleting
        /// nodes.
        /// </summary>
        public const int MYDBSTRUCTUREREQUEST        = 1700002;
        public const int MYDBSTRUCTURERESPONSE       = 1700003;
        public const int ADDNEWNODEREQUEST           = 1700004;
        public const int ADDNEWNODERESPONSE          = 1700005;
        public const int UPDATENODEREQUEST           = 1700006;
        public const int UPDATENODERESPONSE          = 1700007;
        public const int DELETENODEREQUEST           = 1700008;
        public const int DELETENODERESPONSE          = 1700009;

        //Course
        public const int COURSEANSWERVARIATION      = 1700010;
        /// <summary>
        /// Course codes continue the 17xxxxx count from 1700010 instead of opening a block of their
        /// own. A new file-structure code appended above as 1700010 would collide with
        /// COURSEANSWERVARIATION.
        /// </summary>
        public const int COACHCOURSEQUESTION        = 1700011;
        public const int COACHCOURSEQUESTIONLISTREQUEST = 1700012;
        public const int COACHCOURSEQUESTIONLISTRESPONSE= 1700013;
        public const int UPDATECOURSEQUESTIONLISTREQUEST= 1700014;
        public const int UPDATECOURSEQUESTIONLISTRESPONSE= 1700015;
        public const int APPENDCOURSEQUESTIONREQUEST= 1700016;
        public const int APPENDCOURSEQUESTIONRESPONSE = 1700017;
        public const int EDITCOURSEQUESTIONREQUEST  = 1700018;
        public const int EDITCOURSEQUESTIONRESPONSE = 1700019;
        public const int UNLOCKCOURSEQUESTIONREQUEST= 1700020;
        public const int UNLOCKCOURSEQUESTIONRESPONSE= 1700021;
        public const int STUDENTCOURSEQUESTIONLISTREQUEST= 1700022;
        public const int STUDENTCOURSEQUESTIONLISTRESPONSE= 1700023;
        public const int COURSEQUESTIONLISTITEM = 1700024;
        public const int SOLVECOURSEQUESTIONREQUEST = 1700025;
        public const int SOLVECOURSEQUESTIONRESPONSE= 1700026;
        public const int SUBMITTEDCOURSEANSWER      = 1700027;
        public const int DISCUSSCOURSEQUESTIONREQUEST= 1700028;
        public const int DISCUSSCOURSEQUESTIONRESPONSE= 1700029;
        public const int COURSEQUESTION = 1700030;
        public const int PLAYERCOURSE   = 1700031;
        public const int SUBMITCOURSEANSWERREQUEST  = 1700032;
        public const int SUBMITCOURSEANSWERRESPONSE = 1700033;
        public const int TRYINGCOURSEANSWERREQUEST  = 1700034;
        public const int GETCOURSESCORECALCULATION  = 1700035;
        public const int COURSESCORECALCULATION     = 1700036;
        public const int COURSESCORECALCULATIONITEM = 1700037;
        public const int COURSECHAT         = 1700038;
        public const int COURSECHATLIST     = 1700039;
        public const int SENDCOURSECHAT     = 1700040;
        public const int SENDCOURSECHATVARIATION    = 1700041;
        /// <summary>
        /// TRYINGCOURSEANSWERRESPONSE at 1700042 answers TRYINGCOURSEANSWERREQUEST at 1700034. The
        /// chat codes took the numbers between them.
        /// </summary>
        public const int TRYINGCOURSEANSWERRESPONSE = 1700042;
        public const int COURSEARROW            = 1700043;
        public const int COURSESELECTEDSQUARES  = 1700044;

        /// <summary>
        /// The assign and unassign pairs from 1700045 to 1700048 follow a blank line but continue
        /// the same count with no skipped values.
        /// </summary>
        public const int ASSIGNCOURSEQUESTIONREQUEST = 1700045;
        public const int ASSIGNCOURSEQUESTIONRESPONSE = 1700046;
        public const int UNASSIGNCOURSEQUESTIONREQUEST = 1700047;
        public const int UNASSIGNCOURSEQUESTIONRESPONSE = 1700048;
        public const int DASHBOARDQUESTION = 1700049;
        public const int DASHBOARDPLAYERCOURSE = 1700050;
        public const int DASHBOARDFILENODE = 1700051;
        public const int FILEDASHBOARDREQUEST = 1700052;
        public const int FILEDASHBOARDRESPONSE = 1700053;
        public const int FOLDERDASHBOARDREQUEST = 1700054;
        public const int FOLDERDASHBOARDRESPONSE = 1700055;
        /// <summary>
        /// HASUNSOLVEDQUESTIONSREQUEST has no response code beside it. The delete pair follows at
        /// 1700057 and 1700058, which is the highest course code.
        /// </summary>
        public const int HASUNSOLVEDQUESTIONSREQUEST = 1700056;
        public const int DELETEQUESTIONSREQUEST = 1700057;
        public const int DELETEQUESTIONSRESPONSE = 1700058;

        //Coaching
        public const int ONLINESCHEDULELISTITEM      = 1800001;
        /// <summary>
        /// Coaching codes run from 1800001 to 1800070. Many of them are the codes passed by the
        /// message classes later in this file, so a class and its constant have to stay matched.
        /// Examples are ADDORREMOVEPARTICIPANT, APPENDCOACHINGTASK, ASSIGNCOACHINGTASK,
        /// COACHINGARROW, COACHINGSELECTEDSQUARES and COACHINGFAILURE.
        /// </summary>
        public const int MYONLINECOACHINGREQUEST     = 1800002;
        public const int MYONLINECOACHINGRESPONSE    = 1800003;
        public const int CREATECOACHINGSESSIONREQUEST= 1800004;
        public const int CREATECOACHINGSESSIONRESPONSE= 1800005;
        public const int UPDATECOACHINGREQUEST       = 1800006;
        public const int UPDATECOACHINGRESPONSE      = 1800007;
        public const int DELETECOACHINGREQUEST       = 1800008;
        public const int DELETECOACHINGRESPONSE      = 1800009;
        public const int OPTOUTFROMCOACHINGREQUEST   = 1800010;
        public const int OPTOUTFROMCOACHINGRESPONSE  = 1800011;
        public const int PLAYERCOACHINGJOIN          = 1800012;
        public const int STARTONLINECOACHING         = 1800013;
        public const int SETUPFEN                    = 1800014;
        public const int MAKECOACHMOVE               = 1800015;
        public const int DELETECOACHMOVE             = 1800016;
        public const int SELECTAMOVE                 = 1800017;
        public const int MOVENAG                     = 1800018;
        public const int MOVEANNOTATION              = 1800019;
        public const int COACHPGNSOFAR               = 1800020;
        public const int STUDENTPGNSOFAR             = 1800021;
        public const int DRAWARROW                   = 1800022;
        public const int DELETEARROW                 = 1800023;
        public const int FLIPBOARD                   = 1800024;
        public const int COACHINGSELECTEDSQUARES     = 1800025;
        public const int MUTEALLUSERS                = 1800026;
        public const int SWITCHOFFALLSTUDENTSVIDEO   = 1800027;
        public const int UNMUTEUSER                  = 1800028;
        public const int RAISEHAND                   = 1800029;
        /// <summary>
        /// CoachingTaskMessage passes 1800030 to its base. The task lists inside the append and
        /// assign messages therefore hold objects with this code, nested inside messages coded
        /// 1800032 or 1800031.
        /// </summary>
        public const int COACHINGTASKMESSAGE         = 1800030;
        public const int ASSIGNCOACHINGTASK          = 1800031;
        public const int APPENDCOACHINGTASK          = 1800032;
        public const int TASKANSWERVARIATION         = 1800033;
        public const int TRYINGTASKANSWERREQUEST     = 1800034;
        public const int TRYINGTASKANSWERRESPONSE    = 1800035;
        public const int SUBMITTASKANSWERREQUEST     = 1800036;
        public const int STUDENTSUBMITTEDTASK        = 1800037;
        public const int SUBMITTASKANSWERRESPONSE    = 1800038;
        public const int PICKTASK                    = 1800039;
        public const int ENDTASK                     = 1800040;
        public const int ENDTASKRESPONSE             = 1800041;
        public const int DELETETASK                  = 1800042;
        public const int EXITTASKSESSION             = 1800043;
        public const int ONLINECOACHINGTASKCHAT      = 1800044;
        public const int SUBMITTEDTASKANSWER         = 1800045;
        public const int TASKDISCUSSION              = 1800046;
        public const int TASKDISCUSSIONVARIATION     = 1800047;
        public const int DISCUSSIONVARIATION         = 1800048;
        public const int TASKHISTORYREQUEST          = 1800049;
        public const int TASKHISTORYRESPONSE         = 1800050;
        /// <summary>
        /// ADDORREMOVEPARTICIPANT is the code of the AddOrRemoveParticipant class, which carries
        /// additions and removals in one message.
        /// </summary>
        public const int ADDORREMOVEPARTICIPANT      = 1800051;
        public const int JOINSESSION                 = 1800052;
        public const int LEAVESESSION                = 1800053;
        public const int ONLINECOACHINGPLAYER        = 1800054;
        public const int ONLINECOACHINGCHAT          = 1800055;
        public const int ENDCOACHINGSESSION          = 1800056;
        public const int COACHINGARROW               = 1800057;
        public const int TAKECONTROL                 = 1800058;
        public const int GOLIVE                      = 1800059;
        public const int COACHINGTOPICCHANGE         = 1800060;
        public const int COACHMUTE                   = 1800061;
        public const int COACHVIDEOOFF                = 1800062;
        public const int PRESENTBOARDSTATE            = 1800063;
        public const int ONCOACHINGRECONNECTION       = 1800064;
        public const int RUNNINGTASKOFAPLAYER         = 1800065;
        public const int CURRENTLYACTIVETASK         = 1800066;
        /// <summary>
        /// COACHINGFAILURE at 1800067 is the code of the CoachingFailure class, whose only own
        /// field is the coaching ID.
        /// </summary>
        public const int COACHINGFAILURE                   = 1800067;
        public const int COACHINGHISTORYVIEWREQUEST  = 1800068;
        public const int COACHINGHISTORYVIEWRESPONSE = 1800069;
        /// <summary>
        /// 1800070 is the code of AssignCoachingTaskResponse. It sits at the end of the block
        /// rather than next to ASSIGNCOACHINGTASK at 1800031.
        /// </summary>
        public const int ASSIGNCOACHINGTASKRESPONSE  = 1800070;

    }

    /// <summary>
    /// Message that changes a coaching session's participants in one step, with one list for
    /// additions and one for removals.
    /// </summary>
    public class AddOrRemoveParticipant : BaseMessage
    {
        /// <summary>
        /// Identifies the coaching session; as a long auto-property it reads 0 until set.
        /// </summary>
        public long coachingID {get;set;}
        /// <summary>
        /// The constructor never creates addingList or removingList, so both are null on a fresh
        /// instance. A reader has to handle null for either list, for example when only additions
        /// or only removals are sent.
        /// </summary>
        public List<long> addingList {get;set;}
        public List<long> removingList {get;set;}

        /// <summary>
        /// Hands ADDORREMOVEPARTICIPANT, 1800051, to the base constructor, so every instance made
        /// here carries that code.
        /// </summary>
        public AddOrRemoveParticipant():base(-1L, 1, "", MessageIDConstants.ADDORREMOVEPARTICIPANT)
        {
            
        }
    }

    /// <summary>
    /// Same members as AssignCoachingTask. The two differ only in the code passed to the base,
    /// 1800032 here against 1800031 there, so handlers must tell them apart by that code or by
    /// class.
    /// </summary>
    public class AppendCoachingTask : BaseMessage
    {
        public long coachingID {get;set;}
        /// <summary>
        /// Each task is a CoachingTaskMessage carrying its own code 1800030 inside this 1800032
        /// message. The list is null until assigned.
        /// </summary>
        public List<CoachingTaskMessage> taskList {get;set;}
        /// <summary>
        /// isLoadingFromPGN defaults to false, so a sender that loads tasks from PGN has to set it
        /// explicitly.
        /// </summary>
        public bool isLoadingFromPGN {get;set;}

        public AppendCoachingTask():base(-1L, 1, "", MessageIDConstants.APPENDCOACHINGTASK)
        {
            
        }

        
    }

    /// <summary>
    /// Carries a list of tasks for a coaching session under code 1800031. The
    /// ASSIGNCOACHINGTASKRESPONSE constant belongs to the AssignCoachingTaskResponse class below.
    /// </summary>
    public class AssignCoachingTask : BaseMessage
    {
        public long coachingID {get;set;}
        /// <summary>
        /// Null until assigned. Each element is a full CoachingTaskMessage with its own arrows,
        /// answers, selected squares and assigned users.
        /// </summary>
        public List<CoachingTaskMessage> taskList {get;set;}
        public bool isLoadingFromPGN {get;set;}

        public AssignCoachingTask():base(-1L, 1, "", MessageIDConstants.ASSIGNCOACHINGTASK)
        {
            
        }
    }

    /// <summary>
    /// Response type for task assignment whose only own field is an error text.
    /// </summary>
    public class AssignCoachingTaskResponse : BaseMessage
    {
        /// <summary>
        /// Null on a fresh instance. This class adds no success flag, so this string is the only
        /// member it contributes to describe an outcome.
        /// </summary>
        public string errorMessage {get;set;}
        
        public AssignCoachingTaskResponse():base(-1L, 1, "", MessageIDConstants.ASSIGNCOACHINGTASKRESPONSE)
        {
            
        }
    }



    /// <summary>
    /// Arrow message for coaching that adds nothing to BaseArrow except its code, COACHINGARROW or
    /// 1800057. Instances appear inside CoachingTaskMessage.arrowList.
    /// </summary>
    public class CoachingArrow : BaseArrow
    {
        public CoachingArrow():base(-1L, 1, "", MessageIDConstants.COACHINGARROW)
        {
            
        }
    }

    /// <summary>
    /// Failure notice tied to one coaching session, sent with code 1800067.
    /// </summary>
    public class CoachingFailure : BaseMessage
    {
        /// <summary>
        /// Reads 0 until set, since long auto-properties default to zero.
        /// </summary>
        public long coachingID {get;set;}

        public CoachingFailure():base(-1L, 1, "", MessageIDConstants.COACHINGFAILURE)
        {
            
        }
    }

    /// <summary>
    /// Asks for the recorded history of one coaching session. CoachingHistoryViewResponse below
    /// carries the neighbouring code 1800069.
    /// </summary>
    public class CoachingHistoryViewRequest : BaseMessage
    {
        public long coachingID {get;set;}

        public CoachingHistoryViewRequest():base(-1L, 1, "", MessageIDConstants.COACHINGHISTORYVIEWREQUEST)
        {
            
        }
    }

    /// <summary>
    /// Bundles a session's schedule item, its chat messages and its completed tasks into one
    /// message.
    /// </summary>
    public class CoachingHistoryViewResponse : BaseMessage
    {
        /// <summary>
        /// The schedule entry for the session; null until set.
        /// </summary>
        public OnlineScheduleListItem coachingItem {get;set;}
        /// <summary>
        /// chatList and completedTaskList start as null and are set independently. A reader has to
        /// handle null as well as empty lists for a session without history.
        /// </summary>
        public List<OnlineCoachingChat> chatList {get;set;}
        public List<TaskDiscussion> completedTaskList {get;set;}

        public CoachingHistoryViewResponse():base(-1L, 1, "", MessageIDConstants.COACHINGHISTORYVIEWRESPONSE)
        {
            
        }
    }

    /// <summary>
    /// Selected-squares message for coaching: BaseSelectedSquares plus the session ID, sent with
    /// code 1800025.
    /// </summary>
    public class CoachingSelectedSquares : BaseSelectedSquares
    {
        /// <summary>
        /// Defaults to 0. When this object is nested in a CoachingTaskMessage it has its own
        /// coachingID beside the task's, and nothing in these classes keeps the two equal.
        /// </summary>
        public long coachingID {get;set;}
        public CoachingSelectedSquares():base(-1L, 1, "", MessageIDConstants.COACHINGSELECTEDSQUARES)
        {
            
        }
    }

    /// <summary>
    /// A single coaching task: the question fields from BaseQuestion plus board markings, answer
    /// variations, assigned users and one player's solution.
    /// </summary>
    public class CoachingTaskMessage:BaseQuestion
    {
        /// <summary>
        /// taskID is an int while coachingID is a long, so the two identifiers have different
        /// ranges. Both read 0 until set.
        /// </summary>
        public int taskID {get;set;}
        public long coachingID {get;set;}
        /// <summary>
        /// Arrows and squares reuse the standalone CoachingArrow and CoachingSelectedSquares
        /// messages. Each nested object therefore holds its own code, 1800057 or 1800025, inside
        /// this 1800030 message.
        /// </summary>
        public List<CoachingArrow> arrowList {get;set;}
        public List<TaskAnswerVariation> answerList {get;set;}
        public CoachingSelectedSquares selectedSquares {get;set;}
        /// <summary>
        /// A list of long values for the users the task is assigned to; null until set.
        /// </summary>
        public List<long> assignedUsers {get;set;}
        /// <summary>
        /// mySolution is a single OnlineCoachingPlayer rather than a list, so one task message
        /// holds at most one solution.
        /// </summary>
        public OnlineCoachingPlayer mySolution {get;set;}

        /// <summary>
        /// Initialises no field, so a new task has taskID 0, coachingID 0 and null references until
        /// a caller fills them.
        /// </summary>
        public CoachingTaskMessage():base(-1L, 1, "", MessageIDConstants.COACHINGTASKMESSAGE)
        {
            
        }
    }

}
