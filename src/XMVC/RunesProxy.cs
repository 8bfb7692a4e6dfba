/*
 * Declares a PureMVC proxy with only a name-taking constructor and no state.
 */
using PureMVC.Patterns;

namespace XMVC
{
	public class RunesProxy : Proxy
	{
		public RunesProxy( string name )
			: base( name )
		{
		}
	}
}
