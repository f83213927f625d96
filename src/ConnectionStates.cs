/*
 * Chooses how the radio adapter presents a connection: each state returns a type converter and an
 * optional type editor taken from the adapter. The states sit in one static table indexed by a
 * numeric key. NextState moves a caller's state to the entry for a key, and GetKey maps a state
 * back to its index by reference identity.
 */
using System.ComponentModel;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   internal abstract class ConnectionState
   {
      #region states
      /// <summary>
      /// The index is the key. Several slots hold separate ConnectionToTm instances, so GetKey on
      /// the instance stored at index 6 returns 6, not 1.
      /// </summary>
      private static ConnectionState[] s_States = new ConnectionState[]
      {
         new ConnectionToProfiDrive(),       // RT_TYPE_PROFIDRIVE
         new ConnectionToTm(),               // RT_TYPE_TM, RT_TYPE_TM_SIGNALS
         new ConnectionToDrive(),            // RT_TYPE_NONE
         new ConnectionToProfiDriveFixed(),  // RT_TYPE_UPLOAD_PROXY, RT_TYPE_AC_COMMNICATION, RT_TYPE_EXTERNALSETPOINT
         new ConnectionToTm(),               // RT_TYPE_STOPWATCH
         new ConnectionToTm(),               // RT_TYPE_STOPWATCH_PETO
         new ConnectionToTm(),               // RT_TYPE_ENCODER
         new ConnectionToTm(),               // RT_TYPE_ENCODER_SIGNALS
         new ConnectionToTm()
      };
      #endregion states

      #region Methods
      internal abstract TypeConverter GetTypeConverter(RadioAdapter selector);

      internal abstract object GetTypeEditor(RadioAdapter selector);

      internal static void NextState(int key, ref ConnectionState state)
      {
         // Keys at or past the table length are ignored. Once the state is the fixed entry at
         // index 3 it never changes again, e.g. NextState(1, ref s) with s == s_States[3] leaves s
         // as it is.
         if (key < s_States.Length && state != s_States[3])
            state = s_States[key];
      }

      internal static int GetKey(ConnectionState state)
      {
         // Stays -1 for a state not found in the table, such as a newly constructed instance.
         int result = -1;
         for(int i=0; i<s_States.Length; i++)
         {
            if(state == s_States[i])
            {
               result = i;
               break;
            }
         }
         return result;
      }
      #endregion Methods
   }

	internal class ConnectionToTm : ConnectionState
   {
      internal override TypeConverter GetTypeConverter(RadioAdapter selector)
      {
         return selector.BlTypeConverter;
      }
      internal override object GetTypeEditor(RadioAdapter selector)
      {
         return selector.TmTypeEditor;
      }
   }

   internal class ConnectionToDrive : ConnectionState
   {
      internal override TypeConverter GetTypeConverter(RadioAdapter selector)
      {
         return selector.DummyTypeConverter;
      }
      internal override object GetTypeEditor(RadioAdapter selector)
      {
         return null;
      }
   }

   internal class ConnectionToProfiDrive : ConnectionState
   {
      internal override TypeConverter GetTypeConverter(RadioAdapter selector)
      {
         return selector.BlTypeConverter;
      }
      internal override object GetTypeEditor(RadioAdapter selector)
      {
         return selector.ProfiDriveTypeEditor;
      }
   }

   internal class ConnectionToProfiDriveFixed : ConnectionState
   {
      internal override TypeConverter GetTypeConverter(RadioAdapter selector)
      {
         return selector.BlTypeConverter;
      }

      internal override object GetTypeEditor(RadioAdapter selector)
      {
         return selector.ProfiDriveTypeEditor;
      }
   }
}
