using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ToolkitTests {
	[Fact]
	public void AppStateKeepsSettingsByCategoryAndId() {
		AppState state = AppState.GetInstance();
		state.PutSetting("audio", "volume", "0.5");
		state.PutSetting("audio", "volume", "0.7");
		Assert.Equal("0.7", state.GetSetting("audio", "volume"));
		Assert.Equal(string.Empty, state.GetSetting("audio", "pitch"));
		state.PutSetting("audio", "empty", "");
		Assert.Equal("", state.GetSettingOrUseDefault("audio", "empty", "x"));
		state.DeleteSetting("audio", "volume");
		Assert.Equal("1", state.GetSettingOrUseDefault("audio", "volume", "1"));
	}
}
