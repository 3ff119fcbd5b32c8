/*
 * Holds the name of the current whisper target; IsWhisper is true only while a non-empty name is
 * set.
 */
namespace Ixvirex.UI.Lobby.Chat
{
	public class WhisperModel
	{
		public string Target	{ get; private set; }
		
		public WhisperModel()
		{
		}
		
		public void SetWhisper(string _name)
		{
			Target = _name;
		}
		
		public void Clear()
		{
			Target = string.Empty;
		}
		
		public bool IsWhisper()
		{
			return !string.IsNullOrEmpty(Target);
		}
	}
}
