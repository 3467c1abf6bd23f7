/*
 * Spreads sand across the city grid once per call to Spread and holds that state for saving. Cells
 * warned on the previous call fill with sand, and then each in-bounds, non-blocking neighbour of
 * sand becomes a candidate. After a waiting period, each candidate draws from a shuffled deck and
 * is warned when the draw is at most a slowly rising sandChance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Roguelike.RogueMovement;
using BeastBreaker.Roguelike.Prototype.Entities.Enemies;
using BeastBreaker.Roguelike.Prototype.Entities.Npcs;
using BeastBreaker.Paladin.Player;
using UnityEngine;
using Galnefen;
using Galnefen.State;
using BeastBreaker.Player;

namespace BeastBreaker.Roguelike.Prototype.Controllers{
	[System.Serializable]
	public class SandControllerSave{
		public float sandChance;
		public int numTurns;
		public float addChancePerDraw;
		public int numTurnsToWait;
		public DeckSave<float> sandChanceDeck;
		public string sandActivity;
	}
	public class SandController : GameStateData<SandControllerSave>{
		public float sandChance;
		/// <summary>
		/// Starts at -1 so that the first Spread brings it to 0.
		/// </summary>
		public int numTurns = -1;
		public float addChancePerDraw;
		public int numTurnsToWait;
		public Deck<float> sandChanceDeck;
		public ActivityData sandActivity;
		private CityMap grid => RoguelikeToolbox.I.runState.grid;
		public SandController(){}
		public SandController(Config config){
			sandChance = config.sandChanceStart;
			sandActivity = config.sandActivity;
			addChancePerDraw = config.addChancePerDraw;
			numTurnsToWait = config.numTurnsToWait;
			sandChanceDeck = new Deck<float>(config.sandDeckCopies);
			// With sandDeckSize 5 the deck holds 0, 0.2, 0.4, 0.6 and 0.8, so at the starting 0.15
			// chance only the 0 card passes.
			for (float i = 0; i < config.sandDeckSize; i++) {
				float val = i * (1f / config.sandDeckSize);
				sandChanceDeck.Add(val, 1);
			}
			sandChanceDeck.Shuffle();
		}
		[System.Serializable]
		public class Config {
			public ActivityData sandActivity;
			[Range(0, 1)]
			public float sandChanceStart = 0.15f;
			public float addChancePerDraw = 0.01f;
			public int sandDeckSize = 5;
			public int sandDeckCopies = 1;
			public int numTurnsToWait = 2;
		}
		public void Spread(PrototypeController context){
			numTurns++;
			bool fill = false, warn = false;
			// Warnings from the previous call turn into sand now; ToList snapshots the cells
			// before their state changes.
			foreach (Cell cell in grid.cells.Where(c => c.isWarning).ToList()){
				cell.SetActivity(sandActivity);
				cell.SetWarning(false);
				fill = true;
			}
			foreach (Cell cell in grid.cells) {
				if(cell.isSand){
					cell.Refresh();
				}
			}
			List<Cell> adjCells = new List<Cell>();
			// A cell next to two sand cells is listed twice, so it gets two draws.
			foreach (Cell cell in grid.cells.Where(c => c.isSand).ToList()){
				foreach (Vector2Int dir in VoHelp2D.orthDirs) {
					Vector2Int coords = cell.coords + dir;
					if (grid.IsInBounds(coords) && !grid.GetCell(coords).isBlocking) {
						adjCells.Add(grid.GetCell(coords));
					}
				}
			}
			if (numTurns == numTurnsToWait) {
				// On the turn numTurns reaches numTurnsToWait, only the Spawn cell is warned;
				// Single throws if there is not exactly one.
				RoguelikeToolbox.I.gameState.runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn).SetWarning(true);
				warn = true;
			}else if (numTurns > numTurnsToWait) {
				foreach(Cell cell in adjCells){
					float drawValue = sandChanceDeck.Draw();
					// The chance rises with every draw, not every turn: after six draws from 0.15
					// it is about 0.21, so the 0.2 card also passes.
					sandChance += addChancePerDraw;
					if(drawValue <= sandChance){
						cell.SetWarning(true);
						warn = true;
					}
				}
			}
			if(fill){
				SoundController.I.PlayOneShot(context.sandFillSound);
			}
			if(warn){
				SoundController.I.PlayOneShot(context.sandWarnSound);
			}
		}
	}
}
