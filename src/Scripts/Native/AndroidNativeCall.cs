/*
 * Android native-call variant that adds nothing to what BaseNativeCall provides.
 */
using UnityEngine;


public class AndroidNativeCall : BaseNativeCall
{
    public AndroidNativeCall()
    {
    }
}
