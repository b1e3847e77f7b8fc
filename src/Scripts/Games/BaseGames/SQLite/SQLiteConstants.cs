/*
 * Names the SQLite tables and columns as string constants and defines the row classes that
 * SQLite4Unity3d maps to those tables. The five table-name strings equal the row class names, and
 * most column strings equal property names, so queries built from these constants line up with the
 * mapped columns. All row classes inherit their primary key from TableClass.
 */
using UnityEngine;
using SQLite4Unity3d;
using CommonLib;


public class SQLiteConstants
{
    public const string ID = "id";
    public const string MESSAGE = "message";

    public const string CHAT_GROUPS_TABLE = "ChatGroupsTable";
    public const string COMPLETED_GAMES_TABLE = "CompletedGamesTable";
    public const string SINGLE_CHATS_TABLE = "SingleChatsTable";
    public const string COMPLETED_PUZZLES_TABLE = "CompletedPuzzlesTable";
    public const string COMPLETED_COACHING_TABLE = "CompletedCoachingTable";

    public const string COMPLETED_TIME = "completedTime";
    public const string GROUP_ID = "GroupID";
    public const string UPDATE_TIME = "UpdateTime";
    public const string CHAT_TYPE = "ChatType";
    public const string HAS_READ = "HasRead";
    public const string RECEPIENT_ID = "RecepientId";
    public const string INSTITUTION_ID = "InstitutionId";
    public const string GROUP_ID_CHAT_ID = "GroupIDChatID";

    public enum UserGroupType
    {
        AllGroups,
        OnlySingleUserGroup,
        OnlyNonSingleUserGroup,
        /// <summary>
        /// Both has the same underlying value as AllGroups (0), so either name selects the same
        /// case.
        /// </summary>
        Both = AllGroups
    }
}

public class ChatGroupsTable : TableClass
{
    public long RecepientId { get; set; }
    public int InstitutionId { get; set; }
    public string message { get; set; }
}


public class CompletedCoachingTable : TableClass
{
    public long completedTime { get; set; }
    public string message { get; set; }

}

public class CompletedGamesTable : TableClass
{
    public long completedTime { get; set; }
    public string message { get; set; }
    public int InstitutionId { get; set; }

}

public class CompletedPuzzlesTable : TableClass
{
    public string message { get; set; }
}

public class SingleChatsTable : TableClass
{
    public long GroupID { get; set; }
    public long UpdateTime { get; set; }

    public int ChatType { get; set; }
    public int InstitutionId { get; set; }
    public string message { get; set; }
    /// <summary>
    /// New rows start unread (0) unless set otherwise.
    /// </summary>
    public int HasRead { get; set; } = 0;
}


public class TableClass
{
    /// <summary>
    /// Shared key for every derived table, so two rows in one table cannot share an id.
    /// </summary>
    [PrimaryKey]
    public long id { get; set; }
}
