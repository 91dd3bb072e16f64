// Stand-in for the network-share library (Tvt.UNC_Authenticator): the interface its
// authenticators implement.
namespace Tvt.UNC_Authenticator
{
    public interface IUncAuthenticator
    {
        void Connect(string path);
    }
}
