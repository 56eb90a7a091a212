using System;
using System.Globalization;
using Accessibility;
using MS.RecordPlaybackFramework;
using RPFUiaManaged;
using StandInDesktop;

namespace QueryIds
{
    /// <summary>
    /// Prints RPF's partial and full QueryIds of the element at a point of the screen, as a COM client
    /// of RpfInterop gets them, for the MSAA element and for the UI Automation element. The elements come
    /// from the described desktop and the UI Automation bridge's stand-in here; on Windows a client takes
    /// them from oleacc (AccessibleObjectFromPoint) and UI Automation (AutomationElement.FromPoint).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int x = 2 == args.Length ? int.Parse(args[0], CultureInfo.InvariantCulture) : 940;
            int y = 2 == args.Length ? int.Parse(args[1], CultureInfo.InvariantCulture) : 292;

            IAccessible element = Desktop.Current.ElementFromPoint(x, y);
            if (null == element)
            {
                Console.WriteLine("No element at " + x + ", " + y);
                return 1;
            }

            string partialQueryId;
            string fullQueryId;
            int result = new RpfInterop().GenerateQueryIdForMsaaElement(
                element, 0, GenerateQueryId.PartialQueryId | GenerateQueryId.FullQueryId, out partialQueryId, out fullQueryId);

            Console.WriteLine("MSAA partial QueryId: " + partialQueryId);
            Console.WriteLine("MSAA full QueryId:    " + fullQueryId);
            if (0 != result)
            {
                return result;
            }

            result = new RpfInterop().GenerateQueryIdForUiaElement(
                new AccessibleUiaSupport().AutomationElementFromPoint(x, y), GenerateQueryId.PartialQueryId | GenerateQueryId.FullQueryId,
                out partialQueryId, out fullQueryId);

            Console.WriteLine("UIA partial QueryId:  " + partialQueryId);
            Console.WriteLine("UIA full QueryId:     " + fullQueryId);
            return result;
        }
    }
}
