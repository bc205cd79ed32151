/*
 * Declares the shared contracts for the game as interfaces, delegates and enums, with no logic of
 * their own. The listener interfaces define callbacks for animation frames, pad keys, swipes and
 * touch events. The delegates describe asset loading and conversion between asset paths and GUIDs,
 * and ISpriteAggregator.Aggregate takes three of them together. The enums name the states of
 * bubbles, soda, the player, menus, summaries and collisions.
 */
using UnityEngine;
public interface AnimationListener
{
	void AnimationEnd();

	void AnimationRestart();

	void AnimationStartFrame(Vector2 offset, Vector2 scale, float rotate);

	void AnimationNextFrame(int delta);
}
public delegate Object AssetLoaderDelegate(string path, System.Type type);
public enum BubbleState
{
	BUBBLE_INACTIVE,
	BUBBLE_ACTIVATING,
	BUBBLE_READY,
	BUBBLE_FLYING,
	BUBBLE_BREAKING
}
public enum CollisionBoxType
{
	CBOX_CORE,
	CBOX_EXTENDED
}
public enum CollisionSpecs
{
	COLLISION_NONE,
	COLLISION_LEFT_WALL,
	COLLISION_RIGHT_WALL,
	COLLISION_TOP_WALL,
	COLLISION_BOTTOM_WALL,
	COLLISION_COLLECTABLE
}
/// <summary>
/// Each value is a distinct power of two, so values can be OR-ed together: Slope | Deadly gives 6,
/// and (v &amp; Deadly) != 0 tests for one of them.
/// </summary>
public enum CollisionType
{
	Free = 0,
	Normal = 1,
	Slope = 2,
	Deadly = 4,
	Invsible = 8,
	Through = 16,
	Block = 64,
	Collide = 32
}
public enum ControlType
{
	KEY,
	AXIS,
	NONE
}
public enum DPadKey
{
	KEY_LEFT,
	KEY_RIGHT,
	KEY_JUMP,
	KEY_FIRE,
	KEY_BUBBLE,
	KEY_SODA,
	KEY_PAUSE,
	KEY_ESCAPE,
	KEY_MAPNEXT,
	KEY_MAPBEFOR,
	KEY_LOOKUP,
	KEY_LOOKDOWN,
	/// <summary>
	/// Members number from 0, so KEY_MAX equals 12, the count of the keys before it, and can size
	/// an array indexed by key.
	/// </summary>
	KEY_MAX
}
public interface DPadListener
{
	void OnPadPress(DPadKey key);

	void OnPadRelease(DPadKey key);

	void Swipe(SwipeDirection dir, int move);

	void SwipeEnd(SwipeDirection dir);
}
public enum DeviceType
{
	Unknown,
	HeartRateSensor,
	Pedometer,
	WeightScale,
	BloodPressureMeter
}
public delegate string GUIDFromPathDelegate(string guid);
public delegate string GetAssetPathDelegate(Object asset);
public enum GianaPrefabType
{
	DIAMOND_BLUE,
	DIAMOND_RED,
	GIANASHOT
}
public enum GianaState
{
	STATE_NORMAL,
	STATE_TRANSITION_TO_PUNK,
	STATE_TRANSITION_TO_NORMAL,
	STATE_DIE_WATER
}
public interface IEZLinkedListItem<T>
{
	T prev { get; set; }

	T next { get; set; }
}
public interface ISpriteAggregator
{
	Texture2D[] SourceTextures { get; }

	CSpriteFrame[] SpriteFrames { get; }

	/// <summary>
	/// The loader and both GUID/path lookups arrive as arguments rather than stored state, so each
	/// call supplies its own.
	/// </summary>
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
}
public interface ISpriteMesh
{
	SpriteRoot sprite { get; set; }

	Texture texture { get; }

	Material material { get; }

	Vector3[] vertices { get; }

	Vector2[] uvs { get; }

	void Init();

	void UpdateVerts();

	void UpdateUVs();

	void UpdateColors(Color color);

	void Hide(bool tf);

	bool IsHidden();

	bool IsDirty();

	Mesh GetMesh();

	Mesh GetSecondMesh();

	void UpdateMesh();
}
public interface InputListener
{
	void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition);
}
public enum LayerType
{
	Layer_BG,
	Layer_GP,
	Layer_Anim,
	Layer_FG,
	/// <summary>
	/// Layer_Max is 4, the number of layers above it.
	/// </summary>
	Layer_Max
}
public delegate Object LoadAssetDelegate(string path, System.Type type);
public enum MenuState
{
	MAIN,
	OPTIONS,
	PLAY,
	OPTIONS_CONTROL,
	OPTIONS_CREDIT,
	LOADING,
	GAME,
	LEVEL_START,
	LEVEL_COMPLETE,
	RETRO,
	FREEMIUM,
	SHOP,
	GAME_OVER,
	GAME_PAUSE,
	GAME_PAUSE_CONTROLS,
	CHOSING_CONTROLLER,
	QUATTS,
	QUATTS_SECOND,
	QUIT,
	STEAMHIGHSCORE
}
public enum PathDirection
{
	NORTH,
	EAST,
	SOUTH,
	WEST
}
public delegate string PathFromGUIDDelegate(string path);
public enum ShopType
{
	FULL_VERSION,
	LEVEL_PACK,
	HARD_VERSION
}
public enum SodaState
{
	SODA_INACTIVE,
	SODA_ACTIVATING,
	SODA_LOOP,
	SODA_ENDING
}
public enum SummaryState
{
	SUMMARY_NONE,
	SUMMARY_WAITING,
	SUMMARY_COUNTING,
	SUMMARY_FINISHED
}
public enum SwipeDirection
{
	SWIPE_HORIZONTAL,
	SWIPE_VERTICALLY
}
public enum TouchEvent
{
	TOUCH_EVENT_BEGIN,
	TOUCH_EVENT_MOVE,
	TOUCH_EVENT_RELEASE,
	TOUCH_EVENT_CANCEL
}
public enum VirtualButtons
{
	FIRE,
	SODA,
	GUM,
	JUMP,
	LEFT,
	RIGHT
}
namespace AnimationOrTween
{
	/// <summary>
	/// Toggle falls between the two at 0, so the sign of the value gives the direction.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
	public enum DisableCondition
	{
		/// <summary>
		/// DoNotDisable takes 0, so it is the value of a field that is never assigned.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}
}
namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
	/// <summary>
	/// Generic public forms sit beside internal untyped ones, so callers can register typed
	/// converters.
	/// </summary>
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	internal delegate object ImporterFunc(object input);
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
	/// <summary>
	/// Info is a MemberInfo, which covers both fields and properties; IsField records which one it
	/// is, so code can cast it to the matching reflection type.
	/// </summary>
	internal struct PropertyMetadata
	{
		public System.Reflection.MemberInfo Info;
		public bool IsField;
		public System.Type Type;
	}
	public delegate IJsonWrapper WrapperFactory();
}
