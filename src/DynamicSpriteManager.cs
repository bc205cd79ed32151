/*
 * Game adds this component at start and keeps it as SpriteManager; nothing reads it, so it holds
 * no state of its own.
 */
using UnityEngine;

public class DynamicSpriteManager : MonoBehaviour
{
}
