/*
 * Checks shared helpers from the Common library: the messenger bus and its helper, a delaying
 * event queue, zip extraction, the serializer factory and the configuration proxy. Each test works
 * on its own GUID-named folder or file under the temp cache or temp path, so runs cannot collide,
 * and it unregisters, clears or deletes what it made. The assembly attribute applies to every test
 * class in the assembly, not only this one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MovieMaker.Common.Base;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MVVMLight.Messaging;
using WelteTra.AppStart;
using Xunit;

// The tests share the engine stand-in's DefaultContext and the messenger: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelteTra.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// A private token type keeps this test's messages apart from any token the program sends.
        /// </summary>
        private enum TestToken
        {
            Ping
        }

        [Fact]
        public void Messenger_Default_is_the_GalaSoft_bus_and_Unregister_stops_delivery()
        {
            var recipient = new object();
            var received = new List<string>();
            // received.Add is the handler itself, so the list records deliveries in the order they
            // arrive.
            Messenger.Default.Register<string>(recipient, TestToken.Ping, received.Add);
            // MessengerHelper registers on the same recipient. Its handler formats the bool, so a
            // delivered false shows up as "helper:False".
            MessengerHelper.Register<bool>(recipient, TimeLineTokenType.CloseEditTextView_Token, b => received.Add("helper:" + b));

            // A send through GalaSoft's Messenger.Default must reach a handler registered through
            // MVVMLight's Messenger.Default, which shows both names lead to one bus.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("from galasoft", TestToken.Ping);
            // Nothing here listens on SelectedChanged, so this string must not arrive: the token
            // filters deliveries as well as the type does.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("other token", TimeLineTokenType.SelectedChanged);
            MessengerHelper.Send(TimeLineTokenType.CloseEditTextView_Token, false);
            // After Unregister, the Ping send on the next line must add nothing.
            Messenger.Default.Unregister(recipient);
            Messenger.Default.Send("after unregister", TestToken.Ping);

            // Expected result: the GalaSoft send first, then the helper's false. The string sent
            // on the other token and the one sent after unregistering are both absent.
            Assert.Equal(new[] { "from galasoft", "helper:False" }, received);
        }

        [Fact]
        public async Task EventQueue_runs_the_last_call_once_after_the_delay_and_Clear_drops_it()
        {
            var calls = new List<object>();
            // The handler locks the list because the queue may call it on another thread once the
            // 50 ms delay has passed.
            var queue = new EventQueue((s, a) => { lock (calls) { calls.Add(a); } }, 50);

            // Two calls within the delay collapse into one run, and only the later argument, 2, is
            // expected to arrive.
            queue.OnHandler(null, 1);
            queue.OnHandler(null, 2);
            // 400 ms is well past the 50 ms delay, which gives the queued call time to fire.
            await Task.Delay(400);
            // Call 3 is queued and then cleared before its delay ends, so the second wait must see
            // no new entry.
            queue.OnHandler(null, 3);
            queue.Clear();
            await Task.Delay(400);

            Assert.Equal(new object[] { 2 }, calls);
        }

        [Fact]
        public void CompressUtl_extracts_a_zip_over_existing_files_into_a_PathUtils_folder()
        {
            string root = Path.Combine(PathUtils.TempFilesCachPath, Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "Resource"));
            File.WriteAllText(Path.Combine(source, "Resource", "a.txt"), "new");
            string zip = Path.Combine(root, "pack.zip");
            // The zip holds Resource/a.txt containing "new", while dest already has the same file
            // containing "old", so extraction must overwrite it.
            ZipFile.CreateFromDirectory(source, zip);
            string dest = Path.Combine(root, "dest");
            Directory.CreateDirectory(Path.Combine(dest, "Resource"));
            File.WriteAllText(Path.Combine(dest, "Resource", "a.txt"), "old");

            CompressUtl.DeCompressDirectory(zip, dest);

            Assert.True(Directory.Exists(PathUtils.TempFilesCachPath));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "Resource", "a.txt")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void Serializer_reads_back_what_it_wrote_and_gives_null_for_a_missing_file()
        {
            // The GUID folder in this path is never created beforehand, so Serialize has to create
            // it for the read-back to succeed.
            string file = Path.Combine(PathUtils.TempFilesCachPath, Guid.NewGuid().ToString("N"), "list.json");
            ISerializer serializer = SerializerFactory.GetSerilizer(SerializerProviderType.JSON);

            serializer.Serialize(new List<string> { "a", "b" }, file);

            Assert.Equal(new[] { "a", "b" }, serializer.DeSerialize<List<string>>(file));
            // A missing file must give null rather than an exception, here checked through the
            // DataJson serializer.
            Assert.Null(SerializerFactory.GetSerilizer(SerializerProviderType.DataJson).DeSerialize<List<string>>(file + ".missing"));
        }

        [Fact]
        public void ConfigurationProxy_writes_the_given_key_and_adds_a_missing_one()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            // The file starts with two keys. The test changes one of them and adds help_url, which
            // is absent.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><appSettings>"
                + "<add key=\"skinName\" value=\"Dark\"/><add key=\"IsVideOnly\" value=\"false\"/></appSettings></configuration>");
            var map = new ExeConfigurationFileMap { ExeConfigFilename = file };
            var proxy = new ConfigurationProxy(ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None));

            // Setting a value through the indexer must write it to disk, because a second
            // Configuration opened on the same file reads the values back.
            proxy["IsVideOnly"] = "true";
            proxy["help_url"] = "help.html";

            var saved = new ConfigurationProxy(ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None));
            Assert.Equal(new[] { "Dark", "true", "help.html" }, new[] { saved["skinName"], saved["IsVideOnly"], saved["help_url"] });
            File.Delete(file);
        }
    }
}
