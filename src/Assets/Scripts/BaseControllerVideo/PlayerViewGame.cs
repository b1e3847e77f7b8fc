/*
 * Subclasses of BasePlayerView; the computer variant writes its level number into the name text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComputerViewGame : BasePlayerView
{
    public int ComputerLevel {
        set {
            playerName.text = value + "";
        }
    }
}

public class PlayerViewGame : BasePlayerView
{
}

public class PlayerViewNonGame : BasePlayerView
{

}
