/*
 * Small helpers: an assertion that throws VerificationException, and conversions between
 * DeviceItem lists, browsable collections and DriveObject lists.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class Utility
    {
        internal static void Verify(bool expr)
        {
            if (!expr)
            {
                throw new VerificationException();
            }
        }

        internal static IBrowsableCollection BrowsableCollection(ICollection<DeviceItem> coll)
        {
            BrowsableCollection result = new BrowsableCollection();
            foreach (DeviceItem item in coll)
            {
                // Adds each item's Browsable, which is null for items whose core object is not an
                // IBrowsable.
                result.Add(item.Browsable);
            }
            return result;

        }

        internal static List<DriveObject> DriveObjects(IBrowsableCollection objects)
        {
            List<DriveObject> result = new List<DriveObject>();
            foreach (IBrowsable item in objects)
            {
                // Because of the as cast, entries that are not DriveObject instances are kept as
                // null, so the result count always equals the input count.
                result.Add(item as DriveObject);
            }
            return result;
        }
    }

    internal class VerificationException : Exception
    {
    }

    internal class AttributeNotFoundException : Exception
    { 
    }
}
