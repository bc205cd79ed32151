/*
 * Declares an empty class whose constructor does nothing.
 */
using UnityEngine;
using Prime31;

public class GianaGameCenterManager
{
    public GianaGameCenterManager()
    {
    }
}
