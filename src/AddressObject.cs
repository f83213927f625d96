/*
 * Wraps an optional property container and its core object to read an I/O address range (type,
 * start address and length) and to forward the container's change notifications. Without a
 * container, every reader returns a fixed fallback: no I/O type, start -1 and length 0.
 * Subscriptions then do nothing, which is the state of the parameterless instance.
 */
using System;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class AddressObject : HwcnObject
    {
        IPropertyContainer m_PC;

        internal AddressObject() : base(null)
        {
        }

        internal AddressObject(IPropertyContainer pc, ICoreObject o) : base(o)
        {
            m_PC = pc;
        }

        /// <summary>
        /// An address reports its own core object as its parent.
        /// </summary>
        internal override ICoreObject Parent
        {
            get
            {
                return CoreObject;
            }
        }

        internal IoType IoType
        {
            get
            {
                return m_PC != null ? m_PC.GetIoType(IoType.None) : IoType.None;
            }
        }

        internal int StartAddress
        {
            get
            {
                return m_PC != null ? m_PC.GetStartAddress(-1) : -1;
            }
        }

        internal int Length
        {
            get
            {
                return m_PC != null ? m_PC.GetLength(0) : 0;
            }
        }

        internal void SubscribeObjectChanged(EventHandler handler)
        {
            if (m_PC != null)
            {
                m_PC.ObjectChanged += handler;
            }
        }

        internal void UnsubscribeObjectChanged(EventHandler handler)
        {
            if (m_PC != null)
            {
                m_PC.ObjectChanged -= handler;
            }
        }

        /// <summary>
        /// obj must not be null; the result depends only on the container's I/O type.
        /// </summary>
        internal static bool IsInput(AddressObject obj)
        {
            return obj.IoType == IoType.IoTypeInput;
        }

        internal static bool IsOutput(AddressObject obj)
        {
            return obj.IoType == IoType.IoTypeOutput;
        }
    }
}
