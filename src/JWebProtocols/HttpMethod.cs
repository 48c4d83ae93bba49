/*
 * Names the two request kinds JHttp.GetPage chooses between; GET is its default.
 */
namespace JWebProtocols
{
	public enum HttpMethod
	{
		GET = 0,
		POST = 1,
	}
}
