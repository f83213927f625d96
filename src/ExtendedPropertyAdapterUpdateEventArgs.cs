using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame.Events;


namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// All constructors forward their arguments unchanged to PropertyAdapterUpdateEventArgs and
    /// leave CoreObjectEventArgs null. Only code in this assembly can set it, because the setter is
    /// internal, so callers outside must treat a null value as the normal case.
    /// </summary>
    public class ExtendedPropertyAdapterUpdateEventArgs : PropertyAdapterUpdateEventArgs
    {
        /// <summary>
        /// CoreObject has to be changed in certain constellations
        /// </summary>
        public CoreObjectEventArgs CoreObjectEventArgs { get; internal set; }

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ExtendedPropertyAdapterUpdateEventArgs()
        {}
        
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="updateControlState"></param>
        /// <param name="updateControlStateExclusive"></param>
        public ExtendedPropertyAdapterUpdateEventArgs(bool updateControlState, bool updateControlStateExclusive)
            : base(updateControlState, updateControlStateExclusive)
        { }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="changedReason"></param>
        /// <param name="updateControlState"></param>
        /// <param name="updateControlStateExclusive"></param>
        public ExtendedPropertyAdapterUpdateEventArgs(PropertyChangedReason changedReason, bool updateControlState, bool updateControlStateExclusive)
            : base(changedReason, updateControlState, updateControlStateExclusive)
        { }

        /// <summary>
        /// Standard constructor 
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <param name="updateControlStateExclusive"></param>
        public ExtendedPropertyAdapterUpdateEventArgs(IErrorInfo errorInfo, bool updateControlStateExclusive)
            : base(errorInfo, updateControlStateExclusive)
        {}

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <param name="changedReason"></param>
        /// <param name="updateControlState"></param>
        /// <param name="updateControlStateExclusive"></param>
        public ExtendedPropertyAdapterUpdateEventArgs(IErrorInfo errorInfo, PropertyChangedReason changedReason, bool updateControlState, bool updateControlStateExclusive)
            : base(errorInfo, changedReason, updateControlState, updateControlStateExclusive)
        {}

        #endregion Constructors
    }

}
