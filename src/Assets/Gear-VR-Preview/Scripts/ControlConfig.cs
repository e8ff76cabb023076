/*
 * A ScriptableObject asset, made from the Utils/ControlConfig menu, that holds arm, tool and
 * grab-ray tuning values and AnimationCurves. It also offers lookups keyed by hand configuration.
 * The two angle lookups share one scheme: the angle in degrees is folded into a quarter turn and
 * scaled to 0..1. That value is then evaluated on the curve for the hand's own side or the
 * opposite side, depending on which side the angle lies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ControlConfig_", menuName = "Utils/ControlConfig")]
public class ControlConfig : ScriptableObject
{
    public float m_armLenghtTop;
    public float m_armLenghtBottom;
    public float m_armLenghtTopForRightLeftHanded = 0.65f;

    public float m_elbowOffset = 0.2f;
    public float m_toolOffset = -0.1f;
    public float m_grabLrayDetection = 1f;
    public float m_grabLrayRenderLength = 0.5f;
    public float m_grabLrayRenderStart = 0.1f;
    public float m_UIRemoteAngleDot = 0.34202015f;

    public AnimationCurve m_horizontalLenght;
    public AnimationCurve m_verticalLenght;
    public AnimationCurve m_horizontalHandedSideLenght;
    public AnimationCurve m_horizontalOppositeSideLenght;

    public AnimationCurve m_grabbedObjectOffset;
    public AnimationCurve m_grabbedObjectOppositeOffset;

    /// <summary>
    /// Left-handed gets +m_elbowOffset and right-handed gets its negation, so the default 0.2
    /// yields 0.2 or -0.2. Any other enum value falls through the switch and returns 0.
    /// </summary>
    public float ElbowOffsetGet(GVRHalfHand.elbowConfig _hand)
    {
        float resultat = 0;

        switch (_hand)
        {
            case GVRHalfHand.elbowConfig.LeftHanded:
                resultat = m_elbowOffset;
                break;
            case GVRHalfHand.elbowConfig.RightHanded:
                resultat = -m_elbowOffset;
                break;
        }

        return resultat;
    }

    /// <summary>
    /// Angles above 270, or from 180 up to 270, count as the left side, where the left hand reads
    /// the handed-side curve; below 180 is the right side, where the right hand does. Each branch
    /// divides the distance to the nearest of 0, 180 or 360 by 90. For example, 300 gives
    /// (360-300)/90 ≈ 0.667.
    /// </summary>
    public float ArmLenghtGet(float _angle, GVRHalfHand.elbowConfig _hand)
    {
        float currangle;
        float resultat;
        // Test order decides the boundaries: 270 itself fails this test and lands in the last
        // branch, giving (270-180)/90 = 1.
        if (_angle > 270)
        {
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Left Side
                resultat = m_horizontalHandedSideLenght.Evaluate((360 - _angle) / 90);
            }
            else
            {
                //Right Hand on Left Side
                resultat = m_horizontalOppositeSideLenght.Evaluate((360 - _angle) / 90);
            }
        }
        else if (_angle < 90)
        {
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Right Side
                resultat = m_horizontalOppositeSideLenght.Evaluate((_angle) / 90);
            }
            else
            {
                //Right Hand on Right Side
                resultat = m_horizontalHandedSideLenght.Evaluate((_angle) / 90);
            }
        }
        else if (_angle < 180)
        {
            // Mirrors around 180, so 90 maps to 1 and 120 maps to 60/90 ≈ 0.667.
            currangle = 180 - _angle;
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Right Side
                resultat = m_horizontalOppositeSideLenght.Evaluate((currangle) / 90);
            }
            else
            {
                //Right Hand on Right Side
                resultat = m_horizontalHandedSideLenght.Evaluate((currangle) / 90);
            }
        }
        else
        {
            // Covers 180 up to 270; for example, 225 gives 45/90 = 0.5.
            currangle = _angle - 180;
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Left Side
                resultat = m_horizontalHandedSideLenght.Evaluate((currangle) / 90);
            }
            else
            {
                //Right Hand on Left Side
                resultat = m_horizontalOppositeSideLenght.Evaluate((currangle) / 90);
            }
        }

        return resultat;
    }

    /// <summary>
    /// Uses the same folding and side choice as ArmLenghtGet. m_grabbedObjectOffset takes the place
    /// of the handed-side curve and m_grabbedObjectOppositeOffset takes the place of the
    /// opposite-side curve.
    /// </summary>
    public float GrabbedOffsetGet(float _angle, GVRHalfHand.elbowConfig _hand)
    {
        float currangle;
        float resultat;
        if (_angle > 270)
        {
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Left Side
                resultat = m_grabbedObjectOffset.Evaluate((360 - _angle) / 90);
            }
            else
            {
                //Right Hand on Left Side
                resultat = m_grabbedObjectOppositeOffset.Evaluate((360 - _angle) / 90);
            }
        }
        else if (_angle < 90)
        {
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Right Side
                resultat = m_grabbedObjectOppositeOffset.Evaluate((_angle) / 90);
            }
            else
            {
                //Right Hand on Right Side
                resultat = m_grabbedObjectOffset.Evaluate((_angle) / 90);
            }
        }
        else if (_angle < 180)
        {
            currangle = 180 - _angle;
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Right Side
                resultat = m_grabbedObjectOppositeOffset.Evaluate((currangle) / 90);
            }
            else
            {
                //Right Hand on Right Side
                resultat = m_grabbedObjectOffset.Evaluate((currangle) / 90);
            }
        }
        else
        {
            currangle = _angle - 180;
            if (_hand == GVRHalfHand.elbowConfig.LeftHanded)
            {
                //Left Hand on Left Side
                resultat = m_grabbedObjectOffset.Evaluate((currangle) / 90);
            }
            else
            {
                //Right Hand on Left Side
                resultat = m_grabbedObjectOppositeOffset.Evaluate((currangle) / 90);
            }
        }

        return resultat;
    }
}
