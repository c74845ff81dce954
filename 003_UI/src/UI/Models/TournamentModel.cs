/*
 * Runs a one-day tournament against a fixed set of opponents, each described by the cumulative
 * seconds at which it finished each level. Flags, start time, reward state and the player's best
 * stage are kept in persistent storage, while the opponent array is written to a binary file under
 * the persistent data path. Init first expires a finished tournament, then, while one is active or
 * its reward is still unclaimed, reloads opponents from the file or rebuilds them from leaderboard
 * ghosts topped up with generated ones. StartTournament saves the opponents and resets the state.
 * ClaimReward pays out by rank bracket and clears the pending reward.
 */
using System;
using System.Linq;
using System.IO;
using UI.Models;
using Gameplay.Models;
using Data;
using UnityEngine;
using BelroLix.Domain;

namespace UI.Models
{
	public class TournamentModel
	{
		const string k_NoSaveDataString = "NOSAVEDATA";

		private const string k_TournamentDifficultyLevelKey = "tournament_difficulty_level_key";
		private const string k_TournementActiveKey = "tournament_active_key";
		private const string k_TournamentCompleteKey = "tournament_complete_key";
		private const string k_TournamentStartTimeKey = "tournament_start_time_key";
		private const string k_RewardClaimedKey = "reward_claimed_key";
		private const string k_PlayerMaxLevelKey = "player_max_level_key";
		private const string k_PlayersPreviousTournamentRankKey = "players_previous_tournament_rank_key";

		private DataContainer m_DataContainer;
		private PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;

		[Serializable]
		public struct TournamentOpponent
		{
			public string opponentName;
			public int[] times;
			public int previousRank;

			public TournamentOpponent( string opName, int[] levelTimes )
			{
				opponentName = opName;
				times = levelTimes;
				previousRank = 0;
			}

			/// <summary>
			/// Returns the 1-based level the opponent is on at the given time: with times 100, 250
			/// and 400 and t = 300, two entries are below t, so it returns 3. Past the last entry
			/// it returns times.Length + 1.
			/// </summary>
			public int GetLevel( int timeFromTournamentStart )
			{
				int level = 0;
				while( level < times.Length && times[ level ] < timeFromTournamentStart )
				{
					level++;
				}

				return level + 1;
			}
		}

		public TournamentOpponent[] opponents;
		public int tournamentDifficultyLevel
		{
			get
			{
				// An unset difficulty falls back to the configured lowest maximum level.
				return m_PersistentData.GetValue( k_TournamentDifficultyLevelKey, m_ArtificialOpponentData.lowestMaximumLevel );
			}
			set
			{
				m_PersistentData.SetValue( k_TournamentDifficultyLevelKey, value );
			}
		}

		public bool debugTournamentAvailable;

		public TournamentModel( DataContainer dataContainer, PersistentData persistentData, Scripts.ViewUpdateEvents updateEvents )
		{
			m_DataContainer = dataContainer;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;

			m_DataContainer.onModelUpdate += UpdateModel;
			m_ProgressionModel.onStageChanged += OnNewStageReached;

			// Builds the nested folders that the save and load paths expect. tournamentDataPath is
			// appended to gameSavePath with no separator, matching the paths used in
			// LoadSavedOpponents and SaveOpponents.
			if( !Directory.Exists( saveDataPath ) )
				Directory.CreateDirectory( saveDataPath );
			if( !Directory.Exists( saveDataPath + "/" + m_TournamentData.gameSavePath ) )
				Directory.CreateDirectory( saveDataPath + "/" + m_TournamentData.gameSavePath );
			if( !Directory.Exists( saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath ) )
				Directory.CreateDirectory( saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath );
		}

		ProgressionModel m_ProgressionModel
		{
			get
			{
				return m_DataContainer.progressionModel;
			}
		}
		RewindMenuModel m_RewindMenuModel
		{
			get
			{
				return m_DataContainer.rewindMenuModel;
			}
		}
			
		StatTrackingModel m_StatTrackingModel
		{
			get
			{
				return m_DataContainer.statTrackingModel;
			}
		}
		TournamentData m_TournamentData
		{
			get
			{
				return m_DataContainer.tournamentData;
			}
		}
		ConsumableDropRateModel m_DropRateModel
		{
			get
			{
				return m_DataContainer.dropRateModel;
			}
		}
		CollectableManagerModel m_CollectableManagerModel
		{
			get
			{
				return m_DataContainer.collectableManagerModel;
			}
		}
		CurrencyModel m_CurrencyModel
		{
			get
			{
				return m_DataContainer.currencyModel;
			}
		}
		ArtificialOpponentData m_ArtificialOpponentData
		{
			get
			{
				return m_DataContainer.artificialOpponentData;
			}
		}
		LeaderboardModel m_LeaderboardModel
		{
			get
			{
				return m_DataContainer.leaderboardModel;
			}
		}

		bool m_UseZip
		{
			get
			{
				return m_TournamentData.useZip;
			}
		}

		public void Init()
		{
			// Expiring first means a tournament whose day has passed is treated as complete but
			// unclaimed, so its opponents are still loaded for the results.
			CheckEndOfTournament();

			if( tournamentActive || ( tournamentComplete && !rewardClaimed ) )
			{
				if( !LoadSavedOpponents() )
				{
					opponents = new TournamentOpponent[ m_TournamentData.numberOfOpponents ];
					// The leaderboard fills the first onlineGhostCount slots, and generated
					// opponents fill the rest from that index onward.
					int onlineGhostCount = m_LeaderboardModel.GetOpponents( 
						                       m_TournamentData.numberOfOpponents, 
						                       ref opponents );

					if( m_TournamentData.numberOfOpponents - onlineGhostCount > 0 )
						GenerateArtificialOpponents( 
							onlineGhostCount, 
							tournamentDifficultyLevel, 
							ref opponents );
				}
			}
		}

		string saveDataPath
		{
			get
			{
				string saveDataPath = Application.persistentDataPath;
				if( Application.platform == RuntimePlatform.Android )
				{
					// On Android and iOS, parts of the persistent path are rewritten before use;
					// on other platforms it is used as is.
					saveDataPath = saveDataPath.Replace( "storage/emulated/0/Android", "data" );
				}
				if( Application.platform == RuntimePlatform.IPhonePlayer )
				{
					saveDataPath = saveDataPath.Replace( "game.app/Data", "Documents/" );
				}
			
				return saveDataPath;
			}
		}

		bool LoadSavedOpponents()
		{
			if( File.Exists( saveDataPath + "/" + m_TournamentData.gameSavePath + m_TournamentData.tournamentDataPath + m_TournamentData.filename ) )
			{
				try
				{
					FileStream file = File.Open( saveDataPath + "/" + 
					                             m_TournamentData.gameSavePath + 
					                             m_TournamentData.tournamentDataPath + 
					                             m_TournamentData.filename, FileMode.Open );
					using( BinaryReader reader = new BinaryReader( file ) )
					{
						opponents = ReadOpponents( reader );
					}
				}
				catch( Exception )
				{
					// A missing file, a read error or the IOException from ReadOpponents all
					// return false, so Init rebuilds the opponents instead.
					return false;
				}

				// A saved count that differs from the configured number of opponents is rejected,
				// so Init regenerates the array.
				if( opponents.Length != m_TournamentData.numberOfOpponents )
					return false;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void SaveOpponents()
		{
			// A null or empty array leaves the existing file untouched.
			if( opponents != null && opponents.Length > 0 )
			{
				FileStream file = File.Create( saveDataPath + "/" + 
				                               m_TournamentData.gameSavePath + 
				                               m_TournamentData.tournamentDataPath + 
				                               m_TournamentData.filename );
				using( BinaryWriter writer = new BinaryWriter( file ) )
				{
					WriteOpponents( writer, opponents );
				}
			}
		}

		/// <summary>
		/// Layout: an int count, then for each opponent a bool name flag, the length-prefixed name
		/// if present, an int time count (-1 for a null array), that many ints, and the int
		/// previousRank.
		/// </summary>
		static void WriteOpponents( BinaryWriter writer, TournamentOpponent[] opponentArray )
		{
			writer.Write( opponentArray.Length );
			for( int i = 0; i < opponentArray.Length; i++ )
			{
				string opName = opponentArray[ i ].opponentName;
				writer.Write( opName != null );
				if( opName != null )
					writer.Write( opName );

				int[] levelTimes = opponentArray[ i ].times;
				writer.Write( levelTimes != null ? levelTimes.Length : -1 );
				if( levelTimes != null )
				{
					for( int j = 0; j < levelTimes.Length; j++ )
						writer.Write( levelTimes[ j ] );
				}

				writer.Write( opponentArray[ i ].previousRank );
			}
		}

		static TournamentOpponent[] ReadOpponents( BinaryReader reader )
		{
			int opponentCount = reader.ReadInt32();
			// The count is bounded by the stream length so that corrupt data cannot request a huge
			// allocation.
			if( opponentCount < 0 || opponentCount > reader.BaseStream.Length )
				throw new IOException( "Invalid opponent data" );

			TournamentOpponent[] opponentArray = new TournamentOpponent[ opponentCount ];
			for( int i = 0; i < opponentArray.Length; i++ )
			{
				string opName = reader.ReadBoolean() ? reader.ReadString() : null;

				int timeCount = reader.ReadInt32();
				int[] levelTimes = null;
				if( timeCount >= 0 )
				{
					// Each time takes 4 bytes, so more times than the remaining bytes divided by 4
					// cannot be genuine.
					if( timeCount > ( reader.BaseStream.Length - reader.BaseStream.Position ) / 4 )
						throw new IOException( "Invalid opponent data" );
					levelTimes = new int[ timeCount ];
					for( int j = 0; j < timeCount; j++ )
						levelTimes[ j ] = reader.ReadInt32();
				}

				opponentArray[ i ] = new TournamentOpponent( opName, levelTimes );
				// The constructor zeroes previousRank, so the stored rank is assigned after
				// construction.
				opponentArray[ i ].previousRank = reader.ReadInt32();
			}
			return opponentArray;
		}

		public void SortOppoenentList()
		{
			int time = (int)elapsedTournamentTime.TotalSeconds;

			// OrderBy ascends and is stable, so Reverse gives the highest level first, with
			// opponents on equal levels in reverse of their previous order.
			opponents = opponents.OrderBy( x => x.GetLevel( time ) ).Reverse().ToArray();
		}

		public bool tournamentActive
		{
			get
			{
				return m_PersistentData.GetValue( k_TournementActiveKey, false );
			}
			private set
			{
				m_PersistentData.SetValue( k_TournementActiveKey, value );
			}
		}

		public bool tournamentComplete
		{
			get
			{
				return m_PersistentData.GetValue( k_TournamentCompleteKey, false );
			}
			private set
			{
				m_PersistentData.SetValue( k_TournamentCompleteKey, value );
			}
		}

		public DateTime tournamentStartTime
		{
			get
			{
				return m_PersistentData.GetValue( k_TournamentStartTimeKey, DateTime.MinValue );
			}
			set
			{
				m_PersistentData.SetValue( k_TournamentStartTimeKey, value );
			}
		}

		public TimeSpan elapsedTournamentTime
		{
			get
			{
				return DateTime.UtcNow.Subtract( tournamentStartTime );
			}
		}

		public DateTime tournamentEndTime
		{
			get
			{
				return tournamentStartTime.AddDays( 1.0f );
			}
		}

		public bool rewardClaimed
		{
			get
			{
				// Defaulting to true means a fresh install has no pending reward, which would
				// otherwise block newTournamentAvailable.
				return m_PersistentData.GetValue( k_RewardClaimedKey, true );
			}
			set
			{
				m_PersistentData.SetValue( k_RewardClaimedKey, value );
			}
		}

		public int playerMaxLevel
		{
			get
			{
				return m_PersistentData.GetValue( k_PlayerMaxLevelKey, 1 );
			}
			private set
			{
				m_PersistentData.SetValue( k_PlayerMaxLevelKey, value );
			}
		}

		public int playersPreviousTournamentRank
		{
			get
			{
				return m_PersistentData.GetValue( k_PlayersPreviousTournamentRankKey, 0 );
			}
			set
			{
				m_PersistentData.SetValue( k_PlayersPreviousTournamentRankKey, value );
			}
		}

		public bool CheckOnlineForTournament()
		{
			return false;
		}

		public bool newTournamentAvailable
		{
			get
			{
				// An active tournament or an unclaimed reward blocks a new one. After that, the
				// debug flag, network reachability, an online check, at least one Encore, and
				// finally the configured weekdays in UTC are tested in that order.
				if( tournamentActive || !rewardClaimed )
					return false;

				if( debugTournamentAvailable )
					return true;

				if( Application.internetReachability == NetworkReachability.NotReachable )
					return false;

				if( CheckOnlineForTournament() )
					return true;

				if( m_StatTrackingModel[ StatTrackingData.EStatType.Encores ] < 1 )
					return false;
		
				//no local knowledge of the online tournament
				return m_TournamentData.tournamentDays.Contains( DateTime.UtcNow.DayOfWeek );
			}
		}
		public int numberOfOpponents
		{
			get
			{
				return opponents.Length;
			}
		}
			
		private void UpdateModel()
		{
			// Expiry is only checked while active, so completion is set once per tournament.
			if( tournamentActive )
				CheckEndOfTournament();
		}

		private void CheckEndOfTournament()
		{
			if( DateTime.UtcNow >= tournamentEndTime )
			{
				tournamentActive = false;
				tournamentComplete = true;
			}
		}

		public void GenerateArtificialOpponents( int numberOfGhosts, int targetLevel, ref TournamentOpponent[] opponentArray )
		{
			// Each line of the screen-name text asset is a candidate name, chosen uniformly.
			string[] names = m_ArtificialOpponentData.screenNames.text.Split( '\n' );


			for( int i = numberOfGhosts; i < opponentArray.Length; i++ )
			{
				opponentArray[ i ].opponentName = names[ UnityEngine.Random.Range( 0, names.Length ) ];
				float distributionValue = m_ArtificialOpponentData.opponentMaxLevelDistribution.Evaluate( UnityEngine.Random.Range( 0.0f, 1.0f ) );
				// Scales the difficulty by a curve sample at a uniform random point, truncated and
				// floored at the lowest maximum level; difficulty 40 with a sample of 0.5 gives
				// 20.
				int maxLevel = (int)Mathf.Max( m_ArtificialOpponentData.lowestMaximumLevel, tournamentDifficultyLevel * distributionValue );

				opponentArray[ i ].times = new int[ maxLevel ];
				// The int Random.Range excludes its maximum. One extra burst is added for every
				// levelsPerBonusBurst levels, using integer division.
				int burstCount = UnityEngine.Random.Range( m_ArtificialOpponentData.minNumberOfBurstsPerDay, m_ArtificialOpponentData.maxNumberOfBurstsPerDay );
				int bonusBursts = maxLevel / m_ArtificialOpponentData.levelsPerBonusBurst;
				burstCount += bonusBursts;
				float totalWeight = 0;
				//calculate weight
				int j;
				for( j = 0; j < burstCount; j++ )
				{
					totalWeight += Mathf.Pow( m_ArtificialOpponentData.growthConstant, j );
				}

				// Levels are spread over bursts in proportion to growthConstant^j. Example: 10
				// levels, 3 bursts, constant 0.5 give total weight 1.75, scale 5 and weights 5, 2
				// and 1; the remaining 2 go to burst 0, giving 7, 2 and 1.
				int weightScale = (int)( maxLevel / totalWeight );
				int[] levelsPerBurst = new int[ burstCount ];
				int remainingLevelCount = maxLevel;
				for( j = 0; j < burstCount; j++ )
				{
					int weight = (int)( weightScale * Mathf.Pow( m_ArtificialOpponentData.growthConstant, j ) ); 
					// Bursts after the first get at least one level even when the scaled weight
					// truncates to 0.
					if( weight < 1 && j > 0 )
						weight = 1;
					remainingLevelCount -= weight;
					levelsPerBurst[ j ] = weight;
				}

				if( remainingLevelCount > 0 )
					levelsPerBurst[ 0 ] += remainingLevelCount;//add the remainder to the largest burst since it is index 0


				int[] secondsPerBurst = new int[ burstCount ];
				int[] secondsPerLevel = new int[ burstCount ];

				//calc actual time for each burst
				for( j = 0; j < burstCount; j++ )
				{
					int burstOverheadSeconds = UnityEngine.Random.Range( m_ArtificialOpponentData.minBurstDurationInSeconds, m_ArtificialOpponentData.maxBurstDurationInSeconds );
					// A burst lasts a random overhead plus a random per-level time multiplied by
					// its level count; the integer per-level time below spreads that duration
					// evenly over its levels.
					secondsPerBurst[ j ] = burstOverheadSeconds + (int)( UnityEngine.Random.Range( m_ArtificialOpponentData.minSecondsPerLevel, m_ArtificialOpponentData.maxSecondsPerLevel ) * levelsPerBurst[ j ] );
					secondsPerLevel[ j ] = secondsPerBurst[ j ] / levelsPerBurst[ j ];
				}
				//burst start times
				int[] burstStartTimes = new int[ burstCount ];
				burstStartTimes[ 0 ] = 0;
				// Picks an 8-hour window whose start lies in the first 16 hours of the day. Bursts
				// after the first are redrawn until they fall outside the window's open interval,
				// and the first burst always starts at 0.
				int noBurstZoneStart = UnityEngine.Random.Range( 0, 16 * 60 * 60 );
				int noBurstZoneEnd = noBurstZoneStart + ( 8 * 60 * 60 );
				for( j = 1; j < burstCount; j++ )
				{
					int randTime = UnityEngine.Random.Range( 0, 24 * 60 * 60 );
					//loop until you find one outside the dense sleep zone
					while( randTime > noBurstZoneStart && randTime < noBurstZoneEnd )
						randTime = UnityEngine.Random.Range( 0, 24 * 60 * 60 );
					burstStartTimes[ j ] = randTime;
				}

				// Sorting makes the bursts run in time order, so the times written below only
				// increase.
				Array.Sort( burstStartTimes );

				int count = 0;
				int accumlativeTime = 0;
				for( int burst = 0; burst < burstCount; burst++ )
				{
					// Moves the clock up to the burst's start, or leaves it if the previous burst
					// ran past that start, so bursts never overlap.
					while( accumlativeTime < burstStartTimes[ burst ] )
						accumlativeTime++;

					for( int level = 0; level < levelsPerBurst[ burst ]; level++ )
					{
						accumlativeTime += secondsPerLevel[ burst ];
						try
						{
							// The burst level counts can add up to more than maxLevel when later
							// bursts were raised to 1; the writes past the end of times are
							// dropped by the catch.
							opponentArray[ i ].times[ count ] = accumlativeTime;
						}
						catch( IndexOutOfRangeException )
						{
						}

						count++;
					}
				}
			}
		}

		public void StartTournament( TournamentOpponent[] newOpponents )
		{
			m_DataContainer.telemetryModel.TournamentStart();

			opponents = newOpponents;
			// The opponents are written to the file before the flags mark the tournament active,
			// so a restart during an active tournament can reload them.
			SaveOpponents();
			tournamentStartTime = DateTime.UtcNow;
			tournamentActive = true;
			tournamentComplete = false;
			rewardClaimed = false;
			// The player's best stage restarts at 1 and then tracks the highest stage reached
			// while the tournament is active.
			playerMaxLevel = 1;
			playersPreviousTournamentRank = 0;
			debugTournamentAvailable = false;

			if( onTournamentStart != null )
			{
				m_UpdateEvents.AddEvent( () =>
					{
						onTournamentStart();
					} );
			}
		}

		private void OnNewStageReached( int stangeNumber )
		{
			if( tournamentActive )
				playerMaxLevel = Mathf.Max( playerMaxLevel, stangeNumber );
		}

		public TournamentData.TournamentPrize GetPrize( int playerRank )
		{
			// Rank 1 is best: a rank at or below the first threshold gets the first prize, one at
			// or below the second gets the second, and any other rank gets the third.
			if( playerRank <= m_TournamentData.firstPrize.threshold )
				return m_TournamentData.firstPrize;
			else if( playerRank <= m_TournamentData.secondPrize.threshold )
				return m_TournamentData.secondPrize;
			else
				return m_TournamentData.thirdPrize;
		}

		public int GetThreshold( int playerRank )
		{
			// Returns the size of the player's bracket: with thresholds 3, 10 and 25, rank 5 gives
			// 10 - 3 = 7.
			if( playerRank <= m_TournamentData.firstPrize.threshold )
				return m_TournamentData.firstPrize.threshold;
			else if( playerRank <= m_TournamentData.secondPrize.threshold )
				return m_TournamentData.secondPrize.threshold - m_TournamentData.firstPrize.threshold;
			else
				return m_TournamentData.thirdPrize.threshold - m_TournamentData.secondPrize.threshold;
		}

		public void ClaimReward( int rank )
		{
			EventReward prize = GetPrize( rank ).prize;

			m_DataContainer.telemetryModel.TournamentClaimed();

			switch( prize.rewardType )
			{
				case EEventRewardType.CommonConsumable:
					m_CollectableManagerModel.SpawnConsummable(
						m_DropRateModel.GetRandomConsumable( EConsumableRarity.Common ) );
					break;
				case EEventRewardType.Fans:
					// Fans grows prestige points by a fraction of the current total: 500 points
					// with an amount of 0.1 adds 50.
					m_ProgressionModel.prestigePoints += (int)( m_ProgressionModel.prestigePoints * prize.rewardAmount );
					break;
				case EEventRewardType.HardCurrency:
					m_CollectableManagerModel.SpawnHardCurrencyCoins( (int)prize.rewardAmount );
					break;
				case EEventRewardType.SoftCurrency:
					double value = prize.rewardAmount * m_CurrencyModel.ApplyMultipliers( m_ProgressionModel.GetValueDroppedForProgressionState( playerMaxLevel ) );
					// The soft-currency value scales with the value dropped at the player's best
					// tournament stage and is split evenly over 20 coins.
					m_CollectableManagerModel.spawnSCCoinsEvent( 20, value / 20, 0 );
					break;
				case EEventRewardType.UncommonConsumable:
					m_CollectableManagerModel.SpawnConsummable(
						m_DropRateModel.GetRandomConsumable( EConsumableRarity.Uncommon ) );
					break;
			}
			// Clearing both states stops Init from reloading the opponents and lets
			// newTournamentAvailable offer the next tournament.
			tournamentComplete = false;
			rewardClaimed = true;
			if( onRewardClaimed != null )
			{
				m_UpdateEvents.AddEvent( () =>
					{
						onRewardClaimed();
					} );
			}
		}

		public delegate void OnTournamentStart();
		public OnTournamentStart onTournamentStart;

		public Action onRewardClaimed;
	}
}
