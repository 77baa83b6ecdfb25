using UnityEngine;
using System.Collections.Generic;

/*
 * Unlocks during play the achievements that no level, cut scene or profile rule unlocks, by watching
 * the states the logic objects already keep: an enemy is killed when its state turns to Die or
 * DieByFalling, the Born dies the same way, and it bounces on green paint when it enters Bouncing.
 * The game world manager makes it in Initialize, calls InitializeLevel once a level's logic objects
 * are initialized, Reset on every level reset (start, death, restart) and Update every unpaused frame.
 * Counters that span levels live as long as the game world manager (they are not saved).
 */
public class AchievementChecker
{
	const int snailSlayerKills = 10;		//crawlaggars killed
	const int deathBringerKills = 30;		//enemies killed
	const int reboundKingBounces = 5;		//bounces on green paint in a row without landing
	const int voidIsHardDeaths = 10;		//deaths in challenge mode or while the void chases

	VD_GameWorldManager gameWorldManager;

	List<VD_Logic> enemies;
	List<LogicState> enemiesLastState;
	List<VD_LogicChangeLevel> changeLevels;
	LogicState bornLastState;

	int crawlaggarKills;
	int enemyKills;
	int voidDeaths;
	int consecutiveBounces;

	int enemyKillsThisLevel;
	bool levelCleared;

	#region init_methods
	public void Initialize(VD_GameWorldManager gameWorldManager)
	{
		this.gameWorldManager = gameWorldManager;

		enemies = new List<VD_Logic>();
		enemiesLastState = new List<LogicState>();
		changeLevels = new List<VD_LogicChangeLevel>();
	}

	public void InitializeLevel()
	{
		enemies.Clear();
		changeLevels.Clear();

		object[] crawlaggars = Object.FindObjectsOfType(typeof(VD_LogicCrawlaggar));
		foreach (VD_Logic crawlaggar in crawlaggars)
		{
			enemies.Add(crawlaggar);
		}

		object[] filliors = Object.FindObjectsOfType(typeof(VD_LogicFillior));
		foreach (VD_Logic fillior in filliors)
		{
			enemies.Add(fillior);
		}

		object[] levelChangers = Object.FindObjectsOfType(typeof(VD_LogicChangeLevel));
		foreach (VD_LogicChangeLevel changeLevel in levelChangers)
		{
			changeLevels.Add(changeLevel);
		}

		enemyKillsThisLevel = 0;
		levelCleared = false;

		Reset();
	}

	public void Reset()
	{
		enemiesLastState.Clear();
		for (int i = 0; i < enemies.Count; i++)
		{
			enemiesLastState.Add(enemies[i].GetCurrentState());
		}

		if (gameWorldManager.GetBorn() != null)
		{
			bornLastState = gameWorldManager.GetBorn().GetCurrentState();
		}

		consecutiveBounces = 0;
	}
	#endregion

	#region update_methods
	public void Update()
	{
		UpdateEnemies();
		UpdateBorn();
		UpdateLevelCleared();
	}

	void UpdateEnemies()
	{
		for (int i = 0; i < enemies.Count; i++)
		{
			LogicState state = enemies[i].GetCurrentState();
			if (IsDeathState(state) && !IsDeathState(enemiesLastState[i]))
			{
				OnEnemyKilled(enemies[i]);
			}
			enemiesLastState[i] = state;
		}
	}

	void OnEnemyKilled(VD_Logic enemy)
	{
		enemyKills++;
		enemyKillsThisLevel++;

		if (enemy is VD_LogicCrawlaggar)
		{
			crawlaggarKills++;
			if (crawlaggarKills >= snailSlayerKills)
			{
				gameWorldManager.SetAchievement(Achievements.SNAIL_SLAYER);
			}
		}

		if (enemyKills >= deathBringerKills)
		{
			gameWorldManager.SetAchievement(Achievements.DEATH_BRINGER);
		}

		//Hit by a coconut shot
		if (enemy.GetWayToDie() == Dying.FireCocorain)
		{
			gameWorldManager.SetAchievement(Achievements.CAROM_SHOT);
		}

		//Eaten
		if (enemy.GetWayToDie() == Dying.Sucked)
		{
			gameWorldManager.SetAchievement(Achievements.FEED_ME_SEYMOUR);
		}
	}

	void UpdateBorn()
	{
		VD_LogicBorn born = gameWorldManager.GetBorn();
		if (born == null)
		{
			return;
		}

		LogicState state = born.GetCurrentState();
		if (state == bornLastState)
		{
			return;
		}

		if (IsDeathState(state) && !IsDeathState(bornLastState))
		{
			OnBornDied(born, state);
		}

		if (state == LogicState.Bouncing)
		{
			consecutiveBounces++;
			if (consecutiveBounces >= reboundKingBounces)
			{
				gameWorldManager.SetAchievement(Achievements.REBOUND_KING);
			}
		}
		else if (state != LogicState.JumpRising && state != LogicState.JumpTop && state != LogicState.Fall)
		{
			consecutiveBounces = 0;
		}

		bornLastState = state;
	}

	void OnBornDied(VD_LogicBorn born, LogicState state)
	{
		if (gameWorldManager.IsChallengeModeActivated() || gameWorldManager.GetCameraMode() == CameraMode.CameraVoid)
		{
			voidDeaths++;
			if (voidDeaths >= voidIsHardDeaths)
			{
				gameWorldManager.SetAchievement(Achievements.VOID_IS_HARD);
			}
		}

		//The way to die is only set by KillIt, falling out of the terrain does not set it
		if (state == LogicState.Die && born.GetWayToDie() == Dying.Sucked)
		{
			gameWorldManager.SetAchievement(Achievements.FEED_ME_SEYMOUR);
		}
	}

	void UpdateLevelCleared()
	{
		if (levelCleared)
		{
			return;
		}

		for (int i = 0; i < changeLevels.Count; i++)
		{
			if (changeLevels[i].IsLoadingLevel())
			{
				levelCleared = true;

				if (enemies.Count > 0 && enemyKillsThisLevel == 0)
				{
					gameWorldManager.SetAchievement(Achievements.PACIFIST);
				}
				return;
			}
		}
	}

	bool IsDeathState(LogicState state)
	{
		return state == LogicState.Die || state == LogicState.DieByFalling;
	}
	#endregion
}
