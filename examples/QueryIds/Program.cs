using System;
using System.Globalization;
using Accessibility;
using MS.RecordPlaybackFramework;
using StandInDesktop;

namespace QueryIds
{
    /// <summary>
    /// Prints RPF's partial and full QueryIds of the element at a point of the screen, as a COM client
    /// of RpfInterop gets them. The element comes from the described desktop here; on Windows a client
    /// takes it from oleacc (AccessibleObjectFromPoint).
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

            Console.WriteLine("Partial QueryId: " + partialQueryId);
            Console.WriteLine("Full QueryId:    " + fullQueryId);
            return result;
        }
    }
}
