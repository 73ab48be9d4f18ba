/*
 * Models an endless row of floors for a hopping game. Each Floor may be a gap, and may carry a
 * coin that lies down or floats up. Map generates floors lazily as indices are requested, building
 * each floor from the one before it. The first PADDING_STEPS indices always return plain floors.
 */
using System.Collections.Generic;
using UnityEngine;

public class Floor {

	public enum CoinState {
		NONE,
		DOWN,
		UP
	}

	/// <summary>
	/// True means a gap with nothing to stand on.
	/// </summary>
	public bool Empty;
	public CoinState Coin;
	public bool BigCoin;
}

public class Map {
	List<Floor> _floors;
	private const int PADDING_STEPS = 10;

	public Map() {
		_floors = new List<Floor> ();
		_floors.Add (new Floor ());
	}

	public void Reset() {
		_floors.Clear ();
		_floors.Add (new Floor ());
	}

	Floor CreateRandomFloor(Floor lastFloor, int index) {
		Floor floor = new Floor ();

		// Two gaps never follow each other, and the floor after an up-coin floor is never a gap.
		// Otherwise there is a 20% chance of a gap.
		if (lastFloor.Empty || lastFloor.Coin == Floor.CoinState.UP)
			floor.Empty = false;
		else
			floor.Empty = UnityEngine.Random.value < 0.2f;

		if (!floor.Empty) {
			// A solid floor gets a coin 25% of the time, and 30% of those coins are up coins.
			if (UnityEngine.Random.value < 0.25f)
				floor.Coin = (UnityEngine.Random.value < 0.3f) ? Floor.CoinState.UP : Floor.CoinState.DOWN;
			if (floor.Coin == Floor.CoinState.UP) {
				// An up coin after a gap or after another up coin becomes a down coin.
				if (lastFloor.Empty || lastFloor.Coin == Floor.CoinState.UP) {
					floor.Coin = Floor.CoinState.DOWN;
				}
			}
			if (floor.Coin != Floor.CoinState.NONE) {
				// Big coins start at index 20 and grow more likely the further along; index is the
				// place of the floor being built, counted after the padding.
				if (index < 20) {
					floor.BigCoin = false;
				} else if (index < 40) {
					floor.BigCoin = (UnityEngine.Random.value < 0.1);
				} else if (index < 60) {
					floor.BigCoin = (UnityEngine.Random.value < 0.2);
				} else if (index < 100) {
					floor.BigCoin = (UnityEngine.Random.value < 0.3);
				} else if (index < 150) {
					floor.BigCoin = (UnityEngine.Random.value < 0.5);
				} else {
					floor.BigCoin = (UnityEngine.Random.value < 0.7);
				}
			}
		}
		return floor;
	}

	public Floor GetFloor(int index) {
		// Negative and padding indices get a new default floor on every call. These floors are not
		// stored, so changes to them do not persist.
		if (index < PADDING_STEPS)
			return new Floor ();
		
		index -= PADDING_STEPS;
		if (index < _floors.Count) {
			return _floors [index];
		} else {
			// Fills every missing floor up to the requested one in order, since each floor depends
			// on the previous one. For example, index 15 becomes local 5, and floors 1 to 5 are
			// created.
			for (int i = _floors.Count; i <= index; i ++) {
				_floors.Add (CreateRandomFloor (_floors [i - 1], i));
			}
			return _floors [index];
		}
	}
}
