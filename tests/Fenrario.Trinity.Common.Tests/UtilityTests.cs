/*
 * Unit tests for the small helpers: binding paths, XML serialization, number formatting, the
 * expiring GenericCache, socket probing, NumberDispenser and string parsing. Each test builds its
 * own objects, so the tests share no state. The network tests listen on loopback ports chosen by
 * the operating system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Fenrario.Trinity.Common.Configuration;
using Fenrario.Trinity.Common.Utilities;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void BindingUtilMapsColumnNamesAndCellValuePaths()
        {
            Assert.Equal("Cells[Cpu].Value", BindingUtil.GetCellValuePropertyPathFromColumnName("Cpu"));
            Assert.Equal("Cpu", BindingUtil.GetColumnNameFromCellValuePropertyPath("Cells[Cpu].Value"));
            // A path not in the Cells[name].Value form is returned unchanged.
            Assert.Equal("Name", BindingUtil.GetColumnNameFromCellValuePropertyPath("Name"));
        }

        [Fact]
        public void GeneralUtilSerializesAndRefusesADocumentType()
        {
            var config = new ServerConfigFile { ConfigurationDatabaseServer = "srv" };

            var xml = GeneralUtil.GetSerializedString(typeof(ServerConfigFile), config);

            Assert.Equal("srv", ((ServerConfigFile)GeneralUtil.GetDeserializedObject(typeof(ServerConfigFile), xml)).ConfigurationDatabaseServer);
            // A document type declaration with an entity must be refused. The XmlException may
            // arrive wrapped, so the test accepts it as the exception itself or as its inner one.
            var refused = Assert.ThrowsAny<Exception>(() => GeneralUtil.GetDeserializedObject(typeof(ServerConfigFile), "<!DOCTYPE ServerConfigFile [<!ENTITY e \"x\">]><ServerConfigFile/>"));
            Assert.IsType<XmlException>(refused.InnerException ?? refused);
        }

        [Fact]
        public void GeneralUtilReadsDoublesAndBytifies()
        {
            // Null and non-numeric input both read as 0.
            Assert.Equal(0, GeneralUtil.GetObjectAsDouble(null));
            Assert.Equal(0, GeneralUtil.GetObjectAsDouble("text"));
            Assert.Equal(2.5, GeneralUtil.GetObjectAsDouble(2.5));
            // 1024 stays in bytes, so the unit changes only above 1024. 1536 / 1024 gives 1.5 kB,
            // built by string concatenation so the decimal separator follows the current culture.
            Assert.Equal("1024 B", GeneralUtil.Bytify(1024));
            Assert.Equal(1.5 + " kB", GeneralUtil.Bytify(1536));
            Assert.Equal("3 MB", GeneralUtil.Bytify(3 * 1048576));
            // The 2L keeps 2 * 1073741824 = 2147483648 from overflowing int.
            Assert.Equal("2 GB", GeneralUtil.Bytify(2L * 1073741824));
        }

        [Fact]
        public void GenericCacheStoresReplacesAndRemoves()
        {
            var cache = new GenericCache<string, int> { { "a", 1 } };

            // Setting through the indexer replaces the value for an existing key, so the count
            // stays 1.
            cache["a"] = 2;

            Assert.Equal(2, cache["a"]);
            Assert.Single(cache);
            Assert.True(cache.Remove("a"));
            Assert.False(cache.TryGetValue("a", out _));
        }

        [Fact]
        public void GenericCacheKeysStayReadableWhileTheCacheChanges()
        {
            var cache = new GenericCache<string, int> { { "a", 1 }, { "b", 2 } };

            // Removing entries while enumerating Keys must not throw, as it would with a plain
            // Dictionary.
            foreach (var key in cache.Keys)
                cache.Remove(key);

            Assert.Empty(cache);
        }

        [Fact]
        public void GenericCachePurgesExpiredItemsOnAdd()
        {
            // With a 1 ms sliding expiration, the 20 ms sleep leaves "old" expired, and the next
            // Add is what purges it.
            var cache = new GenericCache<string, int> { SlidingExpiration = TimeSpan.FromMilliseconds(1) };
            cache.Add("old", 1);
            Thread.Sleep(20);

            cache.Add("new", 2);

            Assert.False(cache.ContainsKey("old"));
            Assert.True(cache.ContainsKey("new"));
        }

        [Fact]
        public void TestSocketConnectionTellsAListeningPortFromARefusedOne()
        {
            // Port 0 lets the operating system pick a free port, which is then read back from the
            // endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;

            Assert.True(NetworkUtil.TestSocketConnection("localhost", port));
            listener.Stop();
            // Once the listener is stopped, the refused connection must give false rather than
            // throw.
            Assert.False(NetworkUtil.TestSocketConnection("localhost", port));
        }

        [Fact]
        public void TestSocketConnectionReachesAnIPv6Address()
        {
            var listener = new TcpListener(IPAddress.IPv6Loopback, 0);
            listener.Start();

            Assert.True(NetworkUtil.TestSocketConnection("::1", ((IPEndPoint)listener.LocalEndpoint).Port));
            listener.Stop();
        }

        [Fact]
        public void NumberDispenserWrapsFromMaxToMin()
        {
            var dispenser = new NumberDispenser();
            dispenser.SetRange(1, 3);

            // After SetRange(1, 3), the first number is 2, then 3, then it wraps to the minimum 1.
            Assert.Equal(new[] { 2, 3, 1 }, new[] { dispenser.NextInt, dispenser.NextInt, dispenser.NextInt });
            // A minimum above the maximum is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => dispenser.SetRange(3, 1));
        }

        [Fact]
        public void NumberDispenserGivesEachConcurrentCallerItsOwnNumber()
        {
            var dispenser = new NumberDispenser();
            var numbers = new int[2][];
            var threads = new Thread[2];
            for (var t = 0; t < threads.Length; t++)
            {
                // mine is declared inside the loop, so each thread's lambda captures its own
                // array.
                var mine = numbers[t] = new int[200000];
                threads[t] = new Thread(() => { for (var i = 0; i < mine.Length; i++) mine[i] = dispenser.NextInt; });
                threads[t].Start();
            }
            foreach (var thread in threads)
                thread.Join();

            // All 400000 values must be distinct. That means no number was handed out twice, and
            // the default range did not wrap during the run.
            Assert.Equal(400000, new HashSet<int>(numbers[0].Concat(numbers[1])).Count);
        }

        [Fact]
        public void StringUtilFindsTimePartsAndTruncates()
        {
            // The first element is the whole time, followed by hour, minute, second and fraction.
            // A string without a time gives all nulls.
            Assert.Equal(new[] { "12:34:56.789", "12", "34", "56", "789" }, StringUtil.GetTimePartsFromDateTimeString("2026-12-14 12:34:56.789"));
            Assert.All(StringUtil.GetTimePartsFromDateTimeString("noon"), Assert.Null);
            Assert.Equal("abc", StringUtil.Truncate("abcdef", 3));
            // A string already within the limit is returned unchanged.
            Assert.Equal("ab", StringUtil.Truncate("ab", 3));
        }
    }
}
