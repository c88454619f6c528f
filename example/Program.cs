/*
 * Prints three lines: the ServiceUrl setting, the RetryCount setting with 3 as its fallback, and
 * the period text that DateTimeUtil builds for "-1d;+1d".
 */
using System;
using Fenrario.Trinity.Common.Configuration;
using Fenrario.Trinity.Common.Utilities;

namespace Example
{
    internal static class Program
    {
        private static void Main()
        {
            Console.WriteLine("ServiceUrl: " + ConfigurationManager.Setting("ServiceUrl"));
            Console.WriteLine("RetryCount: " + ConfigurationManager.Setting("RetryCount", 3));
            Console.WriteLine("Period -1d;+1d: " + DateTimeUtil.GetPeriodAsString("-1d;+1d"));
        }
    }
}
