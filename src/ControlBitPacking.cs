/*
 * Defines the byte layouts of messages between controller and server. The first byte of every
 * message is a MsgType. Control states travel as one bit-mask byte, and a colour is a fixed
 * five-byte struct copied through unmanaged memory. A name is the type byte followed by raw UTF-16
 * characters. NetworkControllerClient builds and parses its packets with these helpers.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class ControlBitPacking 
{
    /// <summary>
    /// Each input takes one bit, so all five fit in one byte with three bits to spare.
    /// </summary>
    [Flags]
    enum ControlMask
    {
        Left = 1,
        Right = 2,
        Accel = 4,
        Brake = 8,
        Respot = 16,
    }

    public enum MsgType
    {
        Controls = 0x1,
        Color    = 0x2,
		Name = 0x3,
		GameState = 0x4
    };

    /// <summary>
    /// Sequential layout with Pack = 1 gives exactly five bytes, type then R, G, B, A, with no
    /// padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ColourMessage
    {
        public byte _MessageType;
        public byte _R;
        public byte _G;
        public byte _B;
        public byte _A;

        public Color32 Colour
        {
            get
            {
                return new Color32(_R, _G, _B, _A);
            }
            set
            {
                _R = value.r;
                _G = value.g;
                _B = value.b;
                _A = value.a;
            }
        }
    }

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct NameMessage
	{
			public string _Name;
			
			/// <summary>
			/// The length is one type byte plus two bytes per character, so "Hi" gives 5 bytes.
			/// Characters are copied as in-memory UTF-16 code units.
			/// </summary>
			public byte[] ToBytes()
			{
					byte[] data = new byte[_Name.Length*2+1];
					data[0] = (byte)ControlBitPacking.MsgType.Name;
					Buffer.BlockCopy(_Name.ToCharArray(), 0, data, 1, _Name.Length*2);
					
					return data;
			}
				
			public void PopulateFromBytes(byte[] bytes)
			{
					// Integer division drops an odd trailing byte: 6 bytes give (6-1)/2 = 2
					// characters.
					char[] name = new char[(bytes.Length-1)/2];
					Buffer.BlockCopy(bytes,1,name,0,name.Length*2);
					
					_Name = new string(name);
				
			}
		};

    /// <summary>
    /// For example, left plus brake gives 1|8 = 9.
    /// </summary>
    public static byte Encode(bool left, bool right, bool accel, bool brake, bool respot)
    {
        ControlMask mask = 0;
        if (left) mask |= ControlMask.Left;
        if (right) mask |= ControlMask.Right;
        if (accel) mask |= ControlMask.Accel;
        if (brake) mask |= ControlMask.Brake;
        if (respot) mask |= ControlMask.Respot;

        return (byte)mask;
    }

    public static void Decode(byte input, out bool left, out bool right, out bool accel, out bool brake, out bool respot)
    {
        // Bits above 16 match no flag and are ignored.
        ControlMask mask = (ControlMask)input;
        left = (mask & ControlMask.Left) == ControlMask.Left;
        right = (mask & ControlMask.Right) == ControlMask.Right;
        accel = (mask & ControlMask.Accel) == ControlMask.Accel;
        brake = (mask & ControlMask.Brake) == ControlMask.Brake;
        respot = (mask & ControlMask.Respot) == ControlMask.Respot;
    }

    public static byte[] ObjectToByteArray<T>(T obj)
    {
        // The size comes from the marshalled layout, for example 5 for ColourMessage.
        int size = Marshal.SizeOf(obj);
        byte[] arr = new byte[size];
        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(obj, ptr, false);
        Marshal.Copy(ptr, arr, 0, size);
        Marshal.FreeHGlobal(ptr);
        return arr;
    }

	
	
    public static T ByteArrayToObject<T>(byte[] arrBytes)
    {
        // The whole array is copied, but PtrToStructure reads only the struct's size from the
        // start. A longer buffer, such as the 1024-byte receive buffer, works as long as it holds
        // at least that many bytes.
        IntPtr ptr = Marshal.AllocHGlobal(arrBytes.Length);
        Marshal.Copy(arrBytes, 0, ptr, arrBytes.Length);
        T obj = (T) Marshal.PtrToStructure(ptr, typeof(T));
        Marshal.FreeHGlobal(ptr);
        return obj;
    }
}
