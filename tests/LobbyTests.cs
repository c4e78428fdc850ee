using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LobbyTests
{
    readonly Lobby lobby;

    public LobbyTests()
    {
        Host.Reset();
        lobby = new Lobby();
    }

    [Fact]
    public void StartWithValidNameStoresItJoinsLobbyAndHidesMenu()
    {
        var player = lobby.Join("Alice");

        Assert.Equal("Alice", lobby.realtime.GetComponent<playernameHolder>().name);
        Assert.Equal("Lobby", lobby.realtime.room.name);
        Assert.False(GameObject.Find("Canvas"));
        Assert.False(lobby.invalidText.activeSelf);
        Assert.NotNull(player);
    }

    [Theory]
    [InlineData("")]
    [InlineData(" ")]
    [InlineData("a&b")]
    [InlineData("say \"hi\"")]
    [InlineData("100%")]
    public void InvalidNameShowsInvalidTextForThreeSecondsAndJoinsNothing(string name)
    {
        Assert.Null(lobby.Join(name));
        Assert.True(lobby.invalidText.activeSelf);
        Assert.Null(lobby.realtime.room);

        Host.Run(2.9f);
        Assert.True(lobby.invalidText.activeSelf);
        Host.Run(0.1f);
        Assert.False(lobby.invalidText.activeSelf);
    }

    [Fact]
    public void QuitQuits()
    {
        lobby.quitButton.onClick.Invoke();

        Assert.True(Application.quitCalled);
    }
}
