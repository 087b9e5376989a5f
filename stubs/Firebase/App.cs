// Stand-in for Firebase.FirebaseApp (Firebase Unity SDK): the dependencies are always available here.
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public static class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
	}
}
