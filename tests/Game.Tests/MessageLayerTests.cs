/*
 * Checks the message layer by reflection over every concrete `BaseMessage` type that has a
 * parameterless constructor, leaving out the dead classes. Each message is filled with sample
 * values, written to JSON and checked for a single line and the id named after its class. It is
 * then parsed back through `SocketMessageParser.GetMessage<T>` and written again; the two JSON
 * strings must match. A second test groups the classes by `messageId` and requires every group to
 * have one class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    public class MessageLayerTests
    {
        // Two dead classes of one variant reuse the ids of AllMyRoundsRequest/Response; nothing sends or handles them.
        static readonly string[] DeadClasses = { "TournamentOrder", "TournamentInvitationList" };

        static IEnumerable<Type> MessageClasses()
        {
            return typeof(BaseMessage).Assembly.GetTypes()
                .Where(t => typeof(BaseMessage).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
        }

        /// <summary>
        /// Distinct values per property make swapped fields show up in the round trip. Types other
        /// than these return null and keep their defaults.
        /// </summary>
        static object Sample(Type t, int seed)
        {
            if (t == typeof(string)) return "v" + seed;
            if (t == typeof(int)) return seed;
            if (t == typeof(long)) return 1000L + seed;
            if (t == typeof(bool)) return true;
            if (t == typeof(float)) return seed + 0.5f;
            if (t == typeof(double)) return seed + 0.25;
            return null;
        }

        [Fact]
        public void EachMessageWritesOneLineWithItsOwnIdAndReadsBackWithItsValues()
        {
            // Maps each `MessageIDConstants` field name to its value; classes find their id under
            // their upper-cased name.
            Dictionary<string, int> ids = typeof(MessageIDConstants).GetFields(BindingFlags.Public | BindingFlags.Static)
                .ToDictionary(f => f.Name, f => (int)f.GetValue(null));
            MethodInfo getMessage = typeof(SocketMessageParser).GetMethod("GetMessage");
            int checkedCount = 0;
            foreach (Type type in MessageClasses().Where(t => !DeadClasses.Contains(t.Name)))
            {
                BaseMessage message = (BaseMessage)Activator.CreateInstance(type);
                int seed = 1;
                // `messageId` is skipped so that each message keeps the id its constructor sets.
                foreach (PropertyInfo p in type.GetProperties().Where(p => p.CanWrite && p.Name != "messageId"))
                {
                    object v = Sample(p.PropertyType, seed++);
                    if (v != null) p.SetValue(message, v);
                }
                string json = message.toJSON();
                Assert.DoesNotContain("\n", json);
                // For example, `VideoOptionRequest` must carry the value of the
                // `VIDEOOPTIONREQUEST` constant; a missing constant throws `KeyNotFoundException`.
                Assert.Equal(ids[type.Name.ToUpper()], (int)JObject.Parse(json)["messageId"]);
                BaseMessage back = (BaseMessage)getMessage.MakeGenericMethod(type).Invoke(null, new object[] { json });
                // The JSON strings are compared exactly, so property order and formatting must
                // survive the round trip.
                Assert.Equal(json, back.toJSON());
                checkedCount++;
            }
            // Guards against the reflection quietly finding too few classes.
            Assert.True(checkedCount > 400, "only " + checkedCount + " message classes found");
        }

        [Fact]
        public void NoTwoMessageClassesShareAnId()
        {
            // Each class's id is read from a fresh instance, as set by its constructor.
            var clashes = MessageClasses().Where(t => !DeadClasses.Contains(t.Name))
                .GroupBy(t => ((BaseMessage)Activator.CreateInstance(t)).messageId)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key + ": " + string.Join(", ", g.Select(t => t.Name)));
            Assert.Empty(clashes);
        }
    }
}
