/// <summary>
/// Adds no members; all behaviour comes from BasePopup.
/// </summary>
public class PredefinedChatListPopup : BasePopup
{
}
