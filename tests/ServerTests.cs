using System.Reflection;
using com.selsario.services;
using Xunit;

public class ServerTests
{
    // The game's login manager against the server stand-in: registration, login, and a wrong password refused.
    [Fact]
    public void LoginManagerRegistersLogsInAndIsRefusedAWrongPassword()
    {
        JcLoginServiceWorker.LogOut(); // a game run earlier in this process pings on the connection shared here
        TestServer.Start();
        JcLoginServiceManager.Init();
        LoginServiceResponse registered = JcLoginServiceManager.Registration("racer@player.example", "secret", "Racer");
        JcLoginServiceManager.Disconnect();
        LoginServiceResponse loggedIn = JcLoginServiceManager.Login("racer@player.example", "secret");
        JcLoginServiceManager.Disconnect();
        LoginServiceResponse refused = JcLoginServiceManager.Login("racer@player.example", "wrong");
        JcLoginServiceManager.Disconnect();

        Assert.Equal(LoginServiceResult.Success, registered.LoginResult);
        Assert.Equal(LoginServiceResult.Success, loggedIn.LoginResult);
        Assert.Equal(registered.UUID, loggedIn.UUID);
        Assert.Equal(LoginServiceResult.NotCorrectUserNameOrPassword, refused.LoginResult);
    }

    // A refused connection is a connection error; a later failure of another kind (here, no connection
    // open for the change) is a plain failure.
    [Fact]
    public void AFailureAfterARefusedConnectionIsAPlainFailure()
    {
        TestServer.Start();
        JcLoginServiceWorker.LogOut();
        JcLoginServiceManager.Init();
        FieldInfo port = typeof(JcLoginServiceManagerAbstract).GetField("serverPort", BindingFlags.Static | BindingFlags.NonPublic);
        object serverPort = port.GetValue(null);
        port.SetValue(null, TestServer.FreePort());
        try
        {
            Assert.Equal(LoginServiceResult.ConnectionError, JcLoginServiceManager.Login("racer@player.example", "secret").LoginResult);
            Assert.Equal(LoginServiceResult.Fail, JcLoginServiceManager.ChangeUserNameOrPassword("new@player.example", "new", "secret", "Racer", "token").LoginResult);
        }
        finally
        {
            port.SetValue(null, serverPort);
        }
    }
}
