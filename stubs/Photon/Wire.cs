// Stand-in of the Photon wire protocol: a framing of our own, shared by the client peer here and the
// server stand-in in stubs/Servers (compiled into both). A frame is a 4-byte length and a body:
// kind, code, then the parameters (byte key, typed value: null, string, int or Hashtable). Frames from the server start with the
// server's clock in milliseconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	internal static class Wire
	{
		public const byte OPERATION = 0, RESPONSE = 1, EVENT = 2, HELLO = 3;
		/// <summary>The operation codes the client sends.</summary>
		public const byte JOIN = 255, LEAVE = 254, RAISEEVENT = 253;
		const byte NULL = 0, STRING = 1, INT = 2, HASHTABLE = 3;

		/// <summary>Builds one frame; only the server passes its clock.</summary>
		public static byte[] Frame(byte nKind, byte nCode, Dictionary<byte, object> nParams, int? nServerTime)
		{
			MemoryStream vStream = new MemoryStream();
			BinaryWriter vW = new BinaryWriter(vStream);
			vW.Write(0);
			if (nServerTime.HasValue) vW.Write(nServerTime.Value);
			vW.Write(nKind);
			vW.Write(nCode);
			vW.Write(nParams == null ? 0 : nParams.Count);
			if (nParams != null)
			{
				foreach (KeyValuePair<byte, object> vPair in nParams) { vW.Write(vPair.Key); WriteValue(vW, vPair.Value); }
			}
			vW.Flush();
			byte[] vBytes = vStream.ToArray();
			BitConverter.GetBytes(vBytes.Length - 4).CopyTo(vBytes, 0);
			return vBytes;
		}

		/// <summary>Reads one frame's body, or returns null at the end of the stream.</summary>
		public static BinaryReader Read(Stream nStream)
		{
			byte[] vLength = ReadExactly(nStream, 4);
			if (vLength == null) return null;
			byte[] vBody = ReadExactly(nStream, BitConverter.ToInt32(vLength, 0));
			return vBody == null ? null : new BinaryReader(new MemoryStream(vBody));
		}

		public static Dictionary<byte, object> ReadParams(BinaryReader nR)
		{
			Dictionary<byte, object> vParams = new Dictionary<byte, object>();
			int vCount = nR.ReadInt32();
			for (int i = 0; i < vCount; i++) { byte vKey = nR.ReadByte(); vParams[vKey] = ReadValue(nR); }
			return vParams;
		}

		static byte[] ReadExactly(Stream nStream, int nLength)
		{
			byte[] vBytes = new byte[nLength];
			int vDone = 0;
			while (vDone < nLength)
			{
				int vGot = nStream.Read(vBytes, vDone, nLength - vDone);
				if (vGot <= 0) return null;
				vDone += vGot;
			}
			return vBytes;
		}

		static void WriteValue(BinaryWriter nW, object nValue)
		{
			if (nValue == null) { nW.Write(NULL); }
			else if (nValue is string) { nW.Write(STRING); nW.Write((string)nValue); }
			else if (nValue is int) { nW.Write(INT); nW.Write((int)nValue); }
			else if (nValue is Hashtable)
			{
				Hashtable vTable = (Hashtable)nValue;
				nW.Write(HASHTABLE);
				nW.Write(vTable.Count);
				foreach (DictionaryEntry vEntry in vTable) { WriteValue(nW, vEntry.Key); WriteValue(nW, vEntry.Value); }
			}
			else throw new NotSupportedException("cannot send a " + nValue.GetType());
		}

		static object ReadValue(BinaryReader nR)
		{
			switch (nR.ReadByte())
			{
				case STRING: return nR.ReadString();
				case INT: return nR.ReadInt32();
				case HASHTABLE:
					Hashtable vTable = new Hashtable();
					int vCount = nR.ReadInt32();
					for (int i = 0; i < vCount; i++) { object vKey = ReadValue(nR); vTable[vKey] = ReadValue(nR); }
					return vTable;
				default: return null;
			}
		}
	}
}
