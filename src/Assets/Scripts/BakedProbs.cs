/*
 * Stores an array of spherical-harmonics probe values in a ScriptableObject asset by marshalling
 * each struct into a raw byte array, and rebuilds the structs on read. SetSettings fills the
 * serialized wrapper array with one byte array per harmonic, and GetSettings reverses the copy in
 * the same order, so index i round-trips. The same file also adds mean, variance and
 * standard-deviation extensions for float arrays, over the whole array or a half-open range.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Runtime.InteropServices;

[Serializable]
public class SerializedArray
{
    /// <summary>
    /// Holds one marshalled SphericalHarmonicsL2, whose length is Marshal.SizeOf of that struct.
    /// </summary>
    public byte[] RawSettings;
}

public class BakedProbs : ScriptableObject
{
    public int index;

    private int arrayLength;
    [SerializeField]
    private SerializedArray[] RawSettings;//This is what is keeping Harmonics - using the private keyword will not stop it


    
    /// <summary>
    /// Replaces the whole stored array. A null argument throws on Length before anything is
    /// written.
    /// </summary>
    public void SetSettings(SphericalHarmonicsL2[] harmonics)
    {
        arrayLength = harmonics.Length;
        RawSettings = new SerializedArray[arrayLength];
        for (int i = 0; i < arrayLength; i++)
        {
            RawSettings[i] = new SerializedArray();
            RawSettings[i].RawSettings = getBytes(harmonics[i]);
        }
    }

    public SphericalHarmonicsL2[] GetSettings()
    {
        // Length is re-read from the serialized array because arrayLength is private without
        // SerializeField, so Unity does not keep it between loads.
        arrayLength = RawSettings.Length;
        SphericalHarmonicsL2[] retVal = new SphericalHarmonicsL2[arrayLength];
        for (int i = 0; i < arrayLength; i++)
            retVal[i] = fromBytes(RawSettings[i].RawSettings);
        return retVal;
    }
    //This chunk converts to byte array - you could also use these to bit log with BinaryWriter
    private byte[] getBytes(SphericalHarmonicsL2 str)
    {
        // Copies the struct through a temporary unmanaged buffer, because Marshal only converts
        // structures through a pointer. The buffer is freed before returning.
        int size = Marshal.SizeOf(str);
        byte[] arr = new byte[size];

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(str, ptr, true);
        Marshal.Copy(ptr, arr, 0, size);
        Marshal.FreeHGlobal(ptr);
        return arr;
    }

    private SphericalHarmonicsL2 fromBytes(byte[] arr)
    {
        SphericalHarmonicsL2 str = new SphericalHarmonicsL2();

        int size = Marshal.SizeOf(str);
        IntPtr ptr = Marshal.AllocHGlobal(size);

        // Each stored array must hold at least size bytes, or Marshal.Copy throws.
        Marshal.Copy(arr, 0, ptr, size);

        str = (SphericalHarmonicsL2)Marshal.PtrToStructure(ptr, str.GetType());
        Marshal.FreeHGlobal(ptr);

        return str;
    }
}




public static class Extension
{
    public static float Mean(this float[] values)
    {
        // An empty array returns 0 instead of evaluating 0/0, which would give NaN.
        return values.Length == 0 ? 0 : values.Mean(0, values.Length);
    }

    /// <summary>
    /// Averages over start inclusive to end exclusive. For example, with {1,2,3,4}, start 1 and end
    /// 3, the result is (2+3)/2 = 2.5. When start equals end the division gives NaN.
    /// </summary>
    public static float Mean(this float[] values, int start, int end)
    {
        float s = 0;
        for (int i = start; i < end; i++)
        {
            s += values[i];
        }
        return s / (end - start);
    }

    public static float Variance(this float[] values)
    {
        return values.Variance(values.Mean(), 0, values.Length);
    }

    public static float Variance(this float[] values, float mean)
    {
        return values.Variance(mean, 0, values.Length);
    }

    /// <summary>
    /// Divides by the element count when start is 0 and by the count minus one otherwise. For
    /// {1,2,3} over 0..3 with mean 2, the squared sum is 2, giving 2/3 ≈ 0.667. Over 1..3 with mean
    /// 2.5, the sum is 0.5, giving 0.5/1 = 0.5.
    /// </summary>
    public static float Variance(this float[] values, float mean, int start, int end)
    {
        float variance = 0f;
        for (int i = start; i < end; i++)
        {
            variance += Mathf.Pow((values[i] - mean), 2);
        }
        int n = end - start;
        if (start > 0) n -= 1;
        return variance / (n);
    }

    public static float StandardDeviation(this float[] values)
    {
        return values.Length == 0 ? 0 : values.StandardDeviation(0, values.Length);
    }

    /// <summary>
    /// Takes the mean of the same range first, so the variance and its square root follow the
    /// divisor rule above.
    /// </summary>
    public static float StandardDeviation(this float[] values, int start, int end)
    {
        float mean = values.Mean(start, end);
        float variance = values.Variance(mean, start, end);

        return Mathf.Sqrt(variance);
    }
}
