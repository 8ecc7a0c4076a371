/*
 * Checks that a new game with a player opens on the main menu.
 */
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void MainMenuIsTheTopScreen()
		{
			using (var game = Game.WithPlayer())
			{
				Assert.IsType<MainMenuScreen>(App.screenStack.Top());
			}
		}
	}
}
