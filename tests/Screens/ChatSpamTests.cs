using Ixvirex.UI.Lobby.Chat;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    public class ChatSpamTests
    {
        [Fact]
        public void RepeatingTheLastMessageIsSpamEvenWithOtherSpacing()
        {
            var spam = new SpamModel();
            Assert.False(spam.IsSpam("good game all"));
            Assert.True(spam.IsSpam("good  game　all"));
        }

        [Fact]
        public void LongMessagesAreSpamWhenMostCharactersMatchAnEarlierOneForwardsOrReversed()
        {
            var spam = new SpamModel();
            Assert.False(spam.IsSpam("abcdefghij"));
            Assert.True(spam.IsSpam("abcdefgxyz"));
            Assert.True(spam.IsSpam("jihgfedcba"));

            var other = new SpamModel();
            Assert.False(other.IsSpam("abcdefghij"));
            Assert.False(other.IsSpam("zyxwvutsrk"));
        }

        [Fact]
        public void ShortMessagesAreJudgedOnlyFromTheFourthSample()
        {
            var spam = new SpamModel();
            Assert.False(spam.IsSpam("abcdef"));
            Assert.False(spam.IsSpam("abcdeg"));
            Assert.False(spam.IsSpam("abcdef"));
            Assert.True(spam.IsSpam("abcdeg"));
        }
    }
}
