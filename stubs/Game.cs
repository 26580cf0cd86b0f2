// Stand-in for the game's own classes (global namespace): the vehicle simulation's components are plain
// fields that the game stand-in sets, MasterAudio prints the sounds it is asked to play and cInput reads
// the game buttons that the host presses.
using System;
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
    // 0 is reverse, 1 neutral, 2 and up the gears.
    public int gear = 1;
    public float rpm;
    public float maxPowerRPM, maxTorqueRPM, minRPM, maxRPM;
    public float engineInertia, engineFrictionFactor, maxPower, maxTorque, finalDriveRatio, revLimiterTime;
    public float[] gearRatios = new float[0];
    public bool canStall = true;
}

public class AxisCarController : MonoBehaviour
{
    public bool brakeKey;
    public float brakeInput;
    public float clutchInput;
}

public class Axle
{
    public Wheel leftWheel;
    public Wheel rightWheel;
}

public class Axles : MonoBehaviour
{
    public Axle frontAxle = new Axle();
    public Axle rearAxle = new Axle();
}

public class Wheel : MonoBehaviour
{
    public float radius, brakeFrictionTorque, angularVelocity, wheelTireVelo, wheelImpulse, maxSteeringAngle;
}

public class SteeringWheel : MonoBehaviour
{
    public float maxSteeringAngle;
}

public static class MasterAudio
{
    public static void PlaySound3DAndForget(string sType, Transform sourceTrans, bool attachToSource, float volumePercentage, float? pitch, float delaySoundTime, string variationName)
    {
        Console.WriteLine("Sound: " + sType + "/" + variationName + " at " + sourceTrans.gameObject.name + ", volume " + volumePercentage + ", pitch " + (pitch?.ToString() ?? "-") + ", delay " + delaySoundTime);
    }
}

public static class cInput
{
    public static bool GetKeyDown(string name) => Input.GetButtonDown(name);
    public static bool GetButtonDown(string name) => Input.GetButtonDown(name);
}
