/*
 * Keeps every BaseNativeCall behaviour unchanged for the iPhone platform.
 */
using UnityEngine;

public class IPhoneNativeCall : BaseNativeCall
{
    public IPhoneNativeCall()
    {
    }
}
