/*
 * Ties a key number to a Makro command and derives two labels from that number: an internal name
 * made of KEY plus the number, and a visible name chosen from it.
 */
using System;

namespace iSMP3Configurator.Model
{
  public class KeyFunctions
  {
    private int keyID;
    public int KeyID
    {
      get { return keyID; }
      private set { keyID = value; }
    }
    private string visibleName;
    public string VisibleName
    {
      get { return visibleName; }
      private set { visibleName = value; }
    }

    private string internalName;
    public string InternalName
    {
      get { return internalName; }
      private set { internalName = value; }
    }

    private Makro makroCmd;
    public Makro MakroCmd
    {
      get { return makroCmd; }
      set { makroCmd = value; }
    }

    public KeyFunctions( int iNum, Makro makroCmd )
    {
      KeyID = iNum;
      MakroCmd = makroCmd;
      // For example, iNum 3 gives KEY3.
      InternalName = "KEY" + iNum.ToString();
      VisibleName = DetermineVisibleName( InternalName );
    }
    private string DetermineVisibleName( string InternalName )
    {
      // Keys 1 to 4 are shown as BUTTON1 to BUTTON4, and higher numbers are shifted down by four,
      // so KEY5 shows as KEY1 and KEY7 as KEY3. The comparisons ignore case.
      if ( string.Compare( InternalName, "key1", StringComparison.InvariantCultureIgnoreCase ) == 0 )
        return "BUTTON1";
      else if ( string.Compare( InternalName, "key2", StringComparison.InvariantCultureIgnoreCase ) == 0 )
        return "BUTTON2";
      else if ( string.Compare( InternalName, "key3", StringComparison.InvariantCultureIgnoreCase ) == 0 )
        return "BUTTON3";
      else if ( string.Compare( InternalName, "key4", StringComparison.InvariantCultureIgnoreCase ) == 0 )
        return "BUTTON4";
      else
      {
        // Substring(3) drops the KEY prefix before parsing, so KEY12 parses to 12 and becomes
        // KEY8.
        string number = InternalName.Substring( 3 );
        int ii = int.Parse( number );
        return "KEY" + ( ii - 4 ).ToString();
      }
    }
    public override string ToString()
    {
      // Shows the assigned Makro's InternalName, not this key's. A key whose MakroCmd is null
      // throws NullReferenceException here.
      return MakroCmd.InternalName;
    }

  }
}
