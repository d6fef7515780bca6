/*
 * Sound effect identifiers grouped in blocks of ten: UI in the 0s, weather and rock effects in the
 * 10s, fire in the 20s, and so on up to the cannon in the 140s. NONE is -1, meaning no sound.
 * Values are set explicitly, so the gaps let an entry be added to a block without renumbering,
 * provided it does not reuse an existing value.
 */
namespace ellerix
{
	public enum SE
	{
		NONE = -1,
		UI_ENTER = 0,
		UI_SELECT = 1,
		FX_RAIN = 10,
		FX_THUNDER = 11,
		FX_WIND = 12,
		FX_ROCK = 13,
		FX_ROCK_BREAK = 14,
		FX_ROCK_WALL = 15,
		FIRE_OUT = 20,
		FIRE_UP = 21,
		METAL_WATER_HIT = 30,
		METAL_THUNDER_HIT = 31,
		METAL_ROCK_HIT = 32,
		SEED_HIT = 40,
		SEED_GROW = 41,
		SEED_SWAY = 42,
		SEED_SMOKE = 43,
		IVY_FALL = 50,
		IVY_SHRINK = 51,
		SWITCH_ON = 60,
		SWITCH_OFF = 61,
		TOGGLE_ON = 62,
		TOGGLE_OFF = 63,
		MOBILE_MOVE = 64,
		PLAYER_DEATH = 70,
		PLAYER_RAIN_HIT = 71,
		PLAYER_NUMB = 72,
		PLAYER_PURIFY = 73,
		FX_GOAL = 80,
		FX_STAGE_GOAL = 81,
		ENV_WORLD_1 = 90,
		ENV_WORLD_2 = 91,
		ENV_WORLD_3 = 92,
		ENV_WORLD_4 = 93,
		ENV_BIRD_1 = 100,
		ENV_BIRD_2 = 101,
		ENV_BIRD_3 = 102,
		ENV_BIRD_4 = 103,
		ENV_INSECT_1 = 110,
		ENV_INSECT_2 = 111,
		ENV_INSECT_3 = 112,
		ENV_INSECT_4 = 113,
		OP_FALL = 120,
		OP_HIT_METAL = 121,
		OP_WING_BREAK = 122,
		ED_SHINING = 130,
		ED_WHITEOUT = 131,
		ED_ANGEL_FLY_IN = 132,
		ED_ANGEL_FLY_OUT = 133,
		CANNON_VACUUM = 140,
		CANNON_SWING = 141,
		CANNON_SHOT = 142,
		CANNON_SHOT_BLOCKED = 143,
	}
}
