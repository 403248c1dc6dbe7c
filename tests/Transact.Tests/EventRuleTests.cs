/*
 * Checks, without a running service, how one event decides whether a line raises it. It also
 * checks how a group's combination expression is evaluated against the groups a line has already
 * triggered. Events and groups are built directly with fresh ids. The group helper's address, port
 * and protocol are only constructor values, since nothing is sent.
 */
using System;
using System.Collections.Generic;
using VideoOS.Transact;
using Xunit;

namespace Transact.Tests
{
    /// <summary>003: when a line raises an event, and how event groups combine.</summary>
    public class EventRuleTests
    {
        /// <summary>
        /// Each call builds a new event with a fresh id; the name and message play no part in
        /// matching.
        /// </summary>
        private static TransactEvent Event(string search, SearchTypes type, bool caseSensitive)
        {
            return new TransactEvent(Guid.NewGuid(), "e", search, type, "message", caseSensitive);
        }

        [Fact]
        public void EachSearchTypeMatchesItsWay()
        {
            // Simple finds the search anywhere in the line; with case sensitivity set, void no
            // longer meets VOIDED.
            Assert.True(Event("void", SearchTypes.Simple, false).ShouldSendEvent("ITEM VOIDED"));
            Assert.False(Event("void", SearchTypes.Simple, true).ShouldSendEvent("ITEM VOIDED"));
            // The two wildcard cases show x9 fitting ?# and 9x not fitting it.
            Assert.True(Event("REFUND ?#*", SearchTypes.Wildcards, false).ShouldSendEvent("refund x9 done"));
            Assert.False(Event("REFUND ?#*", SearchTypes.Wildcards, false).ShouldSendEvent("refund 9x"));
            // Exact needs the whole line, ignoring case when not case-sensitive; the parentheses
            // in TOTAL (2) are taken literally.
            Assert.True(Event("NO SALE", SearchTypes.Exact, false).ShouldSendEvent("no sale"));
            Assert.False(Event("NO SALE", SearchTypes.Exact, false).ShouldSendEvent("NO SALE 2"));
            Assert.True(Event("TOTAL (2)", SearchTypes.Exact, false).ShouldSendEvent("total (2)"));
            Assert.True(Event("^DRAWER \\d+ OPEN", SearchTypes.Regex, true).ShouldSendEvent("DRAWER 3 OPEN"));
            // An invalid regular expression gives no match instead of throwing.
            Assert.False(Event("[", SearchTypes.Regex, true).ShouldSendEvent("["));
        }

        private static TransactEventConfiguration Group(string name, string combination = "")
        {
            TransactEventConfiguration group = new TransactEventConfiguration(Guid.NewGuid(), name, "127.0.0.1", 1, CommTypes.TCP);
            group.EventGroupCombinationMatchDefinition = combination;
            return group;
        }

        [Theory]
        [InlineData("\"Void\" AND \"Refund\"", false)]
        [InlineData("Void OR Refund", true)]
        [InlineData("Void AND NOT Refund", true)]
        [InlineData("NOT Void", false)]
        [InlineData("Refund OR (Void AND NOT Drawer)", true)]
        [InlineData("(Void AND Refund", false)]
        [InlineData("Void AND Unknown", false)]
        [InlineData("Combined OR Void", false)]
        [InlineData("", false)]
        public void GroupCombinationsOfTriggeredGroups(string combination, bool triggered)
        {
            // Only voids is passed as triggered, while all lists every group, combined included,
            // for the names to resolve against.
            TransactEventConfiguration voids = Group("Void"), refunds = Group("Refund"), drawer = Group("Drawer");
            TransactEventConfiguration combined = Group("Combined", combination);
            List<ITransactEventConfiguration> all = new List<ITransactEventConfiguration> { voids, refunds, drawer, combined };

            // Names may be quoted or bare. The AND with untriggered Refund fails, and so does NOT
            // Void. An unclosed parenthesis, an unknown name, a reference to Combined itself and
            // an empty expression all give false.
            Assert.Equal(triggered, combined.IsTriggeredByEventGroupCombination(new List<ITransactEventConfiguration> { voids }, all));
        }
    }
}
