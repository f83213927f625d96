/*
 * Selectable node type for in/out drive telegrams, registered under the InOutDrives relation in
 * DriveObject's table. The public constructor builds that registry prototype. When the browser
 * asks for children, GetCollection2 passes the parent and filter to Selectable.GetSelectables
 * together with Create, which wraps each raw telegram in a new InOutDrive.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using System.Windows.Forms;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.FrameApplication.ObjectPicker;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Represents the draw object target InOutDrive. I.e. a telegram 370 or similar.
    /// </summary>
    internal class InOutDrive : Selectable
    {
        public InOutDrive()
            : base()
        {
        }

        #region ReferenceObject construction functionality using (object)parent

        InOutDrive(RawTelegram telegram)
            : base(telegram)
        {
        }


        /// <summary>
        /// Applies the filter itself: a null filter accepts every telegram, and a node the filter
        /// rejects is dropped, with null returned in its place.
        /// </summary>
        static Selectable Create(RawTelegram telegram, IBrowsingFilter filter)
        {
            InOutDrive newInOutDrive = new InOutDrive(telegram);
            if ((filter == null) || (filter.MatchesFilter(newInOutDrive)))
            {
                return newInOutDrive;
            }
            return null;
        }

        internal override IBrowsableCollection GetCollection2(
                IBrowsable parent, 
                IBrowsingFilter filter)
        {
            return GetSelectables(parent, Create, filter);
        }

    #endregion
    }
}
