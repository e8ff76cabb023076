/*
 * Shared tag strings, a layer enum, math constants and readonly vector and quaternion values, used
 * by the AI helpers, events and UI code.
 */
using UnityEngine;

public static class Constant
{

    public const string toyTag = "Toy";
    public const string toolTag = "Tool";
    public const string doNotPlugTag = "DoNotPlug";
    public const string inventoryUi = "ControlToggle";
    public const string rabbidTag = "Rabbid";
    public const string codeTag = "Code";
    public const string giftTag = "Gift";

    public const string blackboardGiantPlayer = "GiantPlayer";

    /// <summary>
    /// Stored already squared so it can be compared against sqrMagnitude without a square root;
    /// 0.55 × 0.55 = 0.3025.
    /// </summary>
    public const float c_navMeshAgentCarveRadiusSqr =  0.55f * 0.55f;

    /// <summary>
    /// The values are the project's layer indices, compared with GameObject.layer after an int cast
    /// by AIUtils.IsPlayerInteractive and IsSwitch; only the listed indices have names here.
    /// </summary>
    public enum Layer
    {
        Default = 0,
        TransparentFX = 1,
        IgnoreRaycast = 2,
        Water = 4,
        UI = 5,
        MallMiniGameRabbid = 8,
        Environment = 9,
        MallMiniGameProjectile = 10,
        PlayerInteractive = 11,
        Interactive = 12,
        CatchBychameleon = 13,
        UI3D = 14,
        IgnoreCameraRaycast = 15,
        IgnoreRemoteRaycast = 16,
        IgnoreUIRaycast = 17,
        Switch = 18,
        IgnoreShadows = 20
    }

    public const float pi = 3.14159274F;
    public const float bypi = 0.31830987f;
    public const float by2pi = 0.15915494f;
    public const float piby2 = 1.5707964f;
    public const float piby3 = 1.0471976f;
    public const float piby4 = 0.78539819f;
    public const float piby6 = 0.52359878f;
    public const float piby8 = 0.39269908f;
    public const float piby16 = 0.19634954f;
    /// <summary>
    /// Degree–radian factors; RotateAgentTowards and ApplyAngularVelocity use them to switch
    /// between radians per second and degrees per second.
    /// </summary>
    public const float degtorad = 0.017453292f;
    public const float radtodeg = 57.295776F;
    public const float epsilon = 0.00001F;
    public const float big_epsilon = 0.001f;
    public const float epsilon_2 = 0.0000000001f; //epsilon squared
    public const float huge = 1e30f;
    public const float euler = 2.7182817f;
    public const float sqrt2 = 1.4142135f;
    public const float sqrt3 = 1.7320508f;
    public const float sqrt5 = 2.2360679f;

    public const float bysqrt2 = 0.707106781f;
    public const float sqrt2by2 = 0.707106781f;
    public const float sqrt3by2 = 0.8660254f;

    /// <summary>
    /// Sines of the angles named in degrees; for example, Sin45 holds the same value as bysqrt2.
    /// </summary>
    public const float Sin0 = 0f;
    public const float Sin5 = 0.0871557444f;
    public const float Sin30 = 0.5f;
    public const float Sin45 = 0.707106781f;
    public const float Sin60 = 0.8660254f;
    public const float Sin22_5 = 0.38268343f;
    public const float Sin67_5 = 0.9238795f;
    public const float Sin85 = 0.9961947f;
    public const float Sin90 = 1f;

    /// <summary>
    /// Cosines of the angles named in degrees; each CosN equals the sine of 90 − N, so Cos85
    /// matches Sin5 and Cos5 matches Sin85.
    /// </summary>
    public const float Cos0 = 1f;
    public const float Cos5 = 0.9961947f;
    public const float Cos10 = 0.9848077f;
    public const float Cos15 = 0.9659258f;
    public const float Cos20 = 0.9396926f;
    public const float Cos22_5 = 0.9238795f;
    public const float Cos25 = 0.906307817f;
    public const float Cos30 = 0.8660254f;
    public const float Cos35 = 0.81915206f;
    public const float Cos40 = 0.766044438f;
    public const float Cos45 = 0.707106781f;
    public const float Cos50 = 0.64278764f;
    public const float Cos55 = 0.573576462f;
    public const float Cos60 = 0.5f;
    public const float Cos65 = 0.42261827f;
    public const float Cos67_5 = 0.38268343f;
    public const float Cos70 = 0.342020154f;
    public const float Cos75 = 0.258819044f;
    public const float Cos80 = 0.173648179f;
    public const float Cos85 = 0.0871557444f;
    public const float Cos90 = 0f;

    /// <summary>
    /// These nested classes hide the UnityEngine types of the same name inside Constant, which is
    /// why their fields spell out UnityEngine in full. Outside the class, Constant.Vector3.up
    /// refers to these fields. They are static readonly because struct values cannot be const.
    /// </summary>
    public static class Vector2
    {
        public static readonly UnityEngine.Vector2 zero = new UnityEngine.Vector2(0,0);
        public static readonly UnityEngine.Vector2 one = new UnityEngine.Vector2(1, 1);
        public static readonly UnityEngine.Vector2 up = new UnityEngine.Vector2(0, 1);
        public static readonly UnityEngine.Vector2 down = new UnityEngine.Vector2(0, -1);
        public static readonly UnityEngine.Vector2 right = new UnityEngine.Vector2(1, 0);
        public static readonly UnityEngine.Vector2 left = new UnityEngine.Vector2(-1, 0);

        /// <summary>
        /// A position at infinity marks "no position"; the Vector3 version is what
        /// ComputeValidDestination writes on failure and SoundEvent uses as its default.
        /// </summary>
        public static readonly UnityEngine.Vector2 invalid = new UnityEngine.Vector2(float.PositiveInfinity, float.PositiveInfinity); 
    }

    public static class Vector3
    {
        public static readonly UnityEngine.Vector3 zero = new UnityEngine.Vector3(0,0,0);
        public static readonly UnityEngine.Vector3 one = new UnityEngine.Vector3(1, 1, 1);
        public static readonly UnityEngine.Vector3 up = new UnityEngine.Vector3(0,1,0);
        public static readonly UnityEngine.Vector3 down = new UnityEngine.Vector3(0, -1, 0);
        public static readonly UnityEngine.Vector3 right = new UnityEngine.Vector3(1,0,0);
        public static readonly UnityEngine.Vector3 left = new UnityEngine.Vector3(-1, 0, 0);
        public static readonly UnityEngine.Vector3 forward = new UnityEngine.Vector3(0,0,1);
        public static readonly UnityEngine.Vector3 back = new UnityEngine.Vector3(0, 0, -1);

        public static readonly UnityEngine.Vector3 invalid = new UnityEngine.Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
    }

    public static class Quaternion
    {
        public static readonly UnityEngine.Quaternion identity = new UnityEngine.Quaternion(0, 0, 0, 1);
    }
}
