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
}
