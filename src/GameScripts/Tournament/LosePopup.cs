/*
 * Lose popup that uses the shared end-of-game behaviour unchanged.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class LosePopup : BaseGameEndPopup
{
    
}
