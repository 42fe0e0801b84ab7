/*
 * Parses one line from the radio into a type, a handle and, for slice status lines, a slice index
 * and key=value properties. Slice.SetData reads those properties through the GetProperty
 * overloads, each returning the caller's default when the key is absent or unusable. Status lines
 * for other groups keep Group at Ignored and have no properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalviRio.ZalveRex.FlexAPI
{
  public enum ResponseType
  {
    Message,
    Status,
    Result
  }

  public enum ResponseGroup
  {
    Ignored,
    Slice,
    Ant
  }

  public class Response
  {
    public ResponseType Type { get; private set; }
    public ResponseGroup Group { get; private set; }
    private string Handle { get; set; }
    internal string Message { get; private set; }
    internal int Index { get; set; }
    
    private Dictionary<string, string> Properties { get; set; }
    
    internal Response(string response)
    {
      Message = response;
      // Example: "S1A|slice 0 in_use=1" gives type "S", handle "1A" and the text after '|'. A line
      // without this shape throws.
      Match m = Regex.Match(response, @"^(\w)([\d\w]+)\|(.+)$");
      if (m.Success)
      {
        Handle = m.Groups[2].Value;
        switch (m.Groups[1].Value)
        {
          case "M":
            Type = ResponseType.Message;
            Message = m.Groups[3].Value;
            break;
          case "S":
            {
              Type = ResponseType.Status;
              // Only a one-digit index selects the slice branch. "slice 12 in_use=1" matches the
              // other alternative, so Group stays Ignored.
              m = Regex.Match(response, @"^(\w)([\d\w]+)\|(?:(slice) (\d)|(\w+))\s(.*)$");
              if (!m.Success) break;
              switch (m.Groups[3].Value)
              {
                case "slice":
                  Group = ResponseGroup.Slice;
                  Index = int.Parse(m.Groups[4].Value);
                  // Message keeps only the key=value text after the index.
                  Message = m.Groups[6].Value;
                  ParseProperties();
                  break;
                default:
                  break;
              }
            }
            break;
          case "R":
            Type = ResponseType.Result;
            break;
        }
      }
      else throw new Exception("Invalid response from FlexRadio");
    }

    private void ParseProperties()
    {
      Properties = new Dictionary<string, string>();
      string[] parts = Message.Split(' ');
      foreach (string part in parts)
      {
        string[] data = part.Split(new char[] { '=' }, 2);
        // A repeated key makes Add throw, so the whole line is rejected.
        if (data.Length == 2) Properties.Add(data[0], data[1]);
      }
    }

    internal string GetProperty(string property, string @default = null)
    {
      if (Properties != null && Properties.ContainsKey(property)) return Properties[property];
      return @default;
    }

    internal decimal GetProperty(string property, decimal @default)
    {
      try
      {
        // Every '.' is removed before parsing, so "14.074000" yields 14074000. A value with six
        // decimal places in MHz thus comes out in Hz. Unparsable text returns the default.
        if (Properties != null && Properties.ContainsKey(property)) return decimal.Parse(Properties[property].Replace(".", ""));
        return @default;
      }
      catch { return @default; }
    }

    internal bool GetProperty(string property, bool @default)
    {
      try
      {
        // Only "1" counts as true; any other present value is false.
        if (Properties != null && Properties.ContainsKey(property)) return Properties[property] == "1";
        return @default;
      }
      catch { return @default; }
    } 
  }
}
