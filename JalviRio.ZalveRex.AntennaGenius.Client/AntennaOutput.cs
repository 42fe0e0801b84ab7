/*
 * Stores an output assignment as two 2-byte bitmaps, State and Mask, so 16 positions each hold one
 * of three values. Get reads a position as 0 when its mask bit is clear, 1 when mask and state
 * bits are both set, and 2 when only the mask bit is set, and Set writes the same encoding.
 * GetBytes packs the state bytes and then the mask bytes into one 4-byte record, and HasOutputs
 * reports whether any bit is set.
 */
using System;
using System.Linq;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
	public class AntennaOutput
	{
    public AntennaOutput()
    {
      Mask = new byte[2];
      State = new byte[2];
    }

    public Antenna Parent { get; set; }
		public int ProfileId { get; set; }
		public string Name { get; set; }
		public int Key { get; set; }
		public int Modifier { get; set; }
    public int Hotkey { get; set; }

		public byte[] State { get; set; }
		public byte[] Mask { get; set; }

		public byte[] GetBytes()
		{
			byte[] bytes = new byte[4];
			Array.Copy(State, bytes, 2);
			Array.Copy(Mask, 0, bytes, 2, 2);

			return bytes;
		}

		public AntennaOutput Clone()
		{
			return new AntennaOutput()
			{
				ProfileId = this.ProfileId,
				Name = this.Name,
				Key = this.Key,
				Modifier = this.Modifier,
				State = this.State,
				Mask = this.Mask
			};
		}

		public void CopyTo(AntennaOutput destination)
		{
			destination.Name = this.Name;
			destination.Key = this.Key;
			destination.Modifier = this.Modifier;
			destination.State = this.State;
			destination.Mask = this.Mask;
		}

		public bool HasOutputs()
		{
			return State.Concat(Mask).Any(it => it != 0);
		}
	
		public bool GetPosition(byte[] outs, int position)
		{
			// Position 10 maps to byte 1, bit 2; a position past 15 indexes beyond the 2-byte
			// arrays and throws IndexOutOfRangeException.
			int byteIndex = position / 8;
			int bitIndex = position % 8;

			return ((outs[byteIndex] >> bitIndex) & 1) == 1;
		}

		private void SetPosition(byte[] outs, int position, bool active)
		{
			int byteIndex = position / 8;
			int bitIndex = position % 8;

			// Get current position
			byte new_value = outs[byteIndex];

			// Set / reset the bit
			byte bit = (byte) (1 << bitIndex);

			if (active)
				new_value |= bit;
			else
			{
				// XOR with 0xff inverts the single-bit mask, so bit 2 becomes 0xFB and the AND
				// clears only that bit.
				bit ^= 0xff;
				new_value &= bit;
			}

			outs[byteIndex] = new_value;
		}

		public byte Get(int position)
		{
			return (byte)(GetPosition(Mask, position) ? GetPosition(State, position) ? 1 : 2 : 0);
		}

		/// <summary>
		/// Any state above 1 sets the mask bit and clears the state bit, so it reads back as 2.
		/// </summary>
		public void Set(int position, byte state)
		{
			SetPosition(State, position,  state == 1);
			SetPosition(Mask, position, state > 0);
		}
	}
}
