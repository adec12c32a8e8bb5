/*
 * Collects static helpers used across the client: ISO 8601 conversion between calendars and
 * strings, and format checks for message ids, names and descriptions. It also offers a character
 * count over a string map, conversions between collections, arrays and lists, and the creation and
 * display formatting of internal ids. The methods keep no state of their own, and
 * GenerateInternalId depends on the current clock and on a value read from OipFactory.
 */
using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Text;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Util
{
  public class StringUtil
  {
    public StringUtil() {
    }
    //----------------------------------------------------------------------------
    //*********** Date Conversion *************

    public static string GetStringFromCal(SpcfCalendar cal)
    {
      // Both directions use ISO 8601, so GetCalFromString can read text written by
      // GetStringFromCal.
      return SpcfDateFormat.Format(cal, SpcfDateTimeEnum.Iso8601);
    }
    public static SpcfCalendar GetCalFromString(string calString)
    {
      return SpcfDateFormat.Parse(calString, SpcfDateTimeEnum.Iso8601);
    }

    //----------------------------------------------------------------------------
    //*********** Validation Methods *************

    public static bool IsMessageId(string messageId)
    {
      // A valid id is exactly 41 characters: 32 hex digits, a dash at index 32, then 8 decimal
      // digits at indexes 33 to 40, as in 32 hex characters followed by -00000042.
      bool valid = true;
      if(messageId == null)
        valid = false;
      else if(messageId.Length != 41)
        valid = false;
      else {   // Check the conent

        // Check the first part -- Guid
        string guidPart = messageId.Substring(0,32);
        // All three checks run even after one fails, and valid only ever moves from true to false.
        if(!IsAllHex(guidPart))
          valid = false;        // Something's wrong with the guid

        // Check the middle dash(-)
        string middle = messageId.Substring(32,1);
        SpcfStringBuilder dash = SpcfFactory.Instance.CreateStringBuilder(middle);
        int dashInt = dash.CharAt(0);
        if(dashInt != '-')
          valid = false;        // The middle item is not a dash

        // Check the ending part -- Sequence Number
        string seqPart = messageId.Substring(33,8);
        if(!IsAllInt(seqPart))
          valid = false;        // Something's wrong with the sequence number

      }

      return valid;
    }

    public static bool IsAllHex(string s)
    {
      SpcfStringBuilder sb = SpcfFactory.Instance.CreateStringBuilder(s);
      // An empty string has no characters to reject, so it counts as all hex; IsAllInt behaves the
      // same way.
      for(int i=0; i < sb.Length; i++) {
        if(!IsHex(sb.CharAt(i)))
          return false;
      }
      return true;
    }
    public static bool IsAllInt(string s)
    {
      SpcfStringBuilder sb = SpcfFactory.Instance.CreateStringBuilder(s);
      for(int i=0; i < sb.Length; i++) {
        if(!IsInt(sb.CharAt(i)))
          return false;
      }
      return true;
    }

    public static bool IsHex(char c)
    {
      int a = c;
      if((a >= 48 && a <= 57) ||  // [0..9]
         (a >= 65 && a <= 70) ||  // [A..F]
         (a >= 97 && a <= 102)) { // [a..f]
        return true;
      }
      else {
        return false;
      }
    }

    public static bool IsInt(char c)
    {
      int a = c;
      // Only the ASCII digits 0 to 9 count; other Unicode digits and signs such as '-' are
      // rejected.
      return a >= 48 && a <= 57;
    }

    public static bool IsEmptyString(string s)
    {
      // Null, zero-length and whitespace-only strings all count as empty; the last case is found
      // by trimming and checking the length for zero.
      bool isEmptyStringFlag = false;
      if(s == null) {
        isEmptyStringFlag = true;
      }
      else {
        if(s.Length == 0) {
          isEmptyStringFlag = true;
        }
        else {
          string sTrimmed = s.Trim();
          if(sTrimmed.Length == 0) {
            isEmptyStringFlag = true;
          }
        }
      }

      return isEmptyStringFlag;
    }

    public static bool IsNameType(string s)
    {
      bool isValueFlag = true;

      // A name needs non-whitespace content and at most 128 characters, and each character must be
      // an ASCII letter or digit or one of _ - . ~. So "order-1.v2" passes, and "order 1" fails on
      // the space.
      if(s == null || s.Trim().Equals("") || s.Length > 128) {
        isValueFlag = false;
      }
      else {
        SpcfStringBuilder sb = SpcfFactory.Instance.CreateStringBuilder(s);
        // The loop stops at the first rejected character because the flag is part of its
        // condition.
        for(int i = 0; i < sb.Length && isValueFlag != false; i++) {
          int c = sb.CharAt(i);
          if(c >= '0' && c <= '9') {
            // do nothing - it's in the range [0-9]
          }
          else if(c >= 'A' && c <= 'Z') {
            // do nothing -- it's in the range [A-Z]
          }
          else if(c >= 'a' && c <= 'z') {
            // do nothing -- it's in the range [a-z]
          }
          else {
            if(c == '_' || c == '-' || c == '.' || c == '~') {
              //do nothing for now
            }
            else {
              isValueFlag = false;
            }
          }
        }
      }
      return isValueFlag;
    }

    public static void AssertIsNameType(string fieldName, string s)
    {
      if(!IsNameType(s)) {
        string excMessage = "Field " + fieldName + " is not a valid OIP name type.";
        // The field name is given both in the message text and as a separate argument to the
        // exception.
        throw new InvalidParameterException(excMessage, fieldName);
      }
    }


    public static bool IsDescriptionType(string s)
    {
      bool isValueFlag = true;

      // A description needs non-whitespace content and at most 1024 characters, with no limit on
      // which characters appear.
      if(s == null || s.Trim().Equals("") || s.Length > 1024) {
        isValueFlag = false;
      }
      return isValueFlag;
    }

    public static int CountMapBytes(SpcfMap<string, string> map)
    {
      int count = 0;
      SpcfCollection<string> klist = map.KeyList;
      foreach(string key in klist) {
        object item = map.GetItem(key);
        // Adds the character lengths of each key and its value, so a map holding ab mapped to xyz
        // counts 5; these are string lengths, not encoded byte sizes.
        count = count + key.ToString().Length + item.ToString().Length;
      }

      return count;
    }


    //----------------------------------------------------------------------------
    // Collection <-> Array Convert
    public static object[] CollectionToArray<T>(SpcfCollection<T> list)
    {
      if(list == null)
        return null;

      // The array is sized from Size before iterating and is then filled in iterator order.
      object[] arry = new object[list.Size];
      ISpcfIterator<T> it = list.Iterator;
      int i=0;
      while(it.HasNext()) {
        arry[i] = it.Next();
        i++;
      }
      return arry;
    }

    public static string[] CollectionToArrayString<T>(SpcfCollection<T> list)
    {
      if(list == null)
        return null;

      object[] arry = CollectionToArray(list);
      string[] sarry = new string[arry.Length];
      for(int i=0; i < arry.Length; i++) {
        // Each element is cast to string, so a non-string element throws InvalidCastException.
        sarry[i] = (string)arry[i];
      }
      return sarry;
    }

    public static SpcfList<object> ArrayToList(object[] objArray)
    {
      // A null array gives null, not an empty list.
      if(objArray == null)
        return null;
      SpcfList<object> list = SpcfFactory.Instance.CreateArrayList<object>();
      for(int i=0; i < objArray.Length; i++) {
        list.Add(objArray[i]);
      }
      return list;
    }

    //----------------------------------------------------------------------------
    // Other Stuff

    public static string GenerateInternalId()
    {

      SpcfCalendar cal 	= SpcfFactory.Instance.CreateCalendar();

      // The millisecond time is written as decimal text and its last 10 digits are kept. A time of
      // 1234567890123 gives the prefix 4567890123, and the OipFactory value is appended to that
      // prefix.
      string calString	=  cal.TimeInMilliseconds + ""; // No units
      int len				= calString.Length;
      // Extract 10 digits

      string idPrefix			= calString.Substring(len - 10, 10);

      return idPrefix + OipFactory.Next4DigIncrementValue;
    }

    public static string FormatInternalId(string internalId)
    {
      // The 14 characters are split 4-3-4-3, so "12345678901234" becomes "1234-567-8901-234"; any
      // other length throws.
      if(internalId.Length != 14)
        throw new System.Exception("StringUtil.formatInternalId argument is not of length 14");

      string result = "";
      result = result+internalId.Substring(0,4)
        +"-"
        +internalId.Substring(4,3)
        +"-";
      result = result+internalId.Substring(7,4)
        +"-"
        +internalId.Substring(11,3);
      return result;
    }

    public static string NowAsString{
      // Reads the current time on every access and formats it with GetStringFromCal.
      get {return GetStringFromCal(SpcfCalendar.Now);}
    }
    //end of getXAsString

  }
}
