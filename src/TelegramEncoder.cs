/*
 * Lists one selectable entry per encoder of a drive telegram inside an encoder folder. Each entry
 * is named with a localized encoder text followed by its 1-based number.
 */
using System.Text;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Automation.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Selectable class that represents one encoder of a drive telegram.
    /// </summary>
    internal class TelegramEncoder : Selectable
    {
        private string m_name;

        /// <summary>
        /// Private constructor of TelegramEncoder class. 
        /// </summary>
        /// <param name="telegram">Telegram to which the encoder belongs.</param>
        /// <param name="encoderNr">Number of the encoder.</param>
        private TelegramEncoder(RawTelegram telegram, int encoderNr)
            : base(telegram)
        {
            EncoderNr = encoderNr;
            // The number is appended directly to the localized text, so encoder 2 gets that text
            // followed by "2".
            m_name = new MultiLanguageString("EncoderText", typeof(Resources)).ToString() + encoderNr;
        }

        public TelegramEncoder()
        {

        }



        /// <summary>
        /// Encoder Name
        /// </summary>
        internal string EncoderName { get { return m_name; } }

        /// <summary>
        /// Encoder Number
        /// </summary>
        internal int EncoderNr { get; set; }
        private ICoreObject TelegramDO { get; set; }

        #region GetCollection

        /// <summary>
        /// A parent that is not a DriveTelegramEncoderFolder, or a folder without an actor, gives
        /// an empty collection. Otherwise encoders 1 through NrOfEncoders from the provider's
        /// encoder data are created, all bound to the actor's telegram; a count of zero yields
        /// none.
        /// </summary>
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            var ret = new BrowsableCollection();
            var folder = parent as DriveTelegramEncoderFolder;
            if (folder != null)
            {
                var drive = folder.Actor;
                if(drive != null)
                for (int i = 1; i <= folder.Provider.GetEncoderData().NrOfEncoders; ++i)
                {
                    var encoder = new TelegramEncoder(drive.Telegram, i);
                    ret.Add(encoder);
                }
            }
            return ret;
        }

        #endregion

        #region AttributesOverrides

        protected override string GetName()
        {
            return m_name;
        }

        protected override ImageResource GetIcon()
        {
            return null;
        }
        #endregion
    }
}
