// Stand-in for SimpleJSON's JSONNode as bundled with UTNotifications: Parse reads real JSON into a node.
using Facebook.MiniJSON;

namespace UTNotifications
{
	public class JSONNode
	{
		readonly object value;
		JSONNode(object value) { this.value = value; }
		public static JSONNode Parse(string aJSON) => new JSONNode(Json.Deserialize(aJSON));
	}
}
