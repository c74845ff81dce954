namespace UI.Models
{
/// <summary>
/// Model object for the leaderboard.
/// </summary>
public class LeaderboardModel
{
	public LeaderboardModel()
	{
	}

	/// <summary>
	/// Always returns 0 and leaves opponentArray untouched.
	/// </summary>
	public int GetOpponents(int numberOfOpponentsRequested, ref TournamentModel.TournamentOpponent[] opponentArray)
	{
		return 0;
	}
}
}
