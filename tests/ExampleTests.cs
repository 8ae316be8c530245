/*
 * Runs the example program from a cleared session, expecting exit code 0.
 */
using Xunit;

public class ExampleTests
{
	[Fact]
	public void ExampleTypesTheLoginAndRoundTripsTheSave()
	{
		CloudSave_UserSession.clearUserAndSession();
		Assert.Equal(0, Program.Main());
	}
}
