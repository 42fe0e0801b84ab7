using System;
using System.ComponentModel;

namespace JalviRio.ZalveRex.FlexAPI
{
/*
<key>=<value> [<key>=<value>]*
Key | Abbrv |Type | Received |Range | Default | Description
in_use |  | state | S |  | 0 | Indicates the slice is fully configured and in-use
active |  |state | S | | 0 | Indicates that this slice will be active when the system transmits. Note: Full-Duplex allow a user to RX on multiple active slices. Only one slice is considered the TX-slice.
tx |  |state | S |  |  0 | Indicates that this slice is the transmit slice.
rxant |  |string | S | | | Current RX antenna in use for this Slice
txant |  |string | S | | | Current TX antenna in use for this slice. This is the target of TX. The system will automatically switch TX antenna when TX slice changes.
rf_frequency |  | double | S |  |  | Current frequency of this slice in Megahertz.
mode |  | string |  S |  | | Flex DSP mode of this slice such as USB, LSB, CW, DIGU, DIGL, AM, FM, NFM, ... etc.
*/
  public class Slice
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public int Index { get; private set; }
    public bool InUse { get; private set; }
    public bool Active { get; private set; }
    public bool TX { get; private set; }
    public string RXAntenna { get; private set; }
    public string TXAntenna { get; private set; }
    public decimal Frequency { get; private set; }
    public string Mode { get; private set; }

    internal Slice(int index, Response r)
    {
      Index = index;
      SetData(r);
    }
    
    /// <summary>
    /// Each property defaults to its current value, so a status line carrying only some keys leaves
    /// the rest unchanged.
    /// </summary>
    internal Slice SetData(Response r)
    {
      decimal frequency = Frequency;
      InUse = r.GetProperty("in_use", InUse);
      Active = r.GetProperty("active", Active);
      TX = r.GetProperty("tx", TX);
      RXAntenna = r.GetProperty("rxant", RXAntenna);
      TXAntenna = r.GetProperty("txant", TXAntenna);
      // The key is looked up case-sensitively, and it is spelled here as RF_frequency.
      Frequency = r.GetProperty("RF_frequency", Frequency);
      // Returning this allows the caller to assign the updated slice in one expression.
      Mode = r.GetProperty("mode", Mode);
      if (Frequency != frequency && PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Frequency"));
      return this;
    }
  }
}
