/*
 * Builds a fixed table of nine bat entries when Unity calls Start, then hands out whole entries or
 * single stats by index. Values read before Start has run do not come from createBatList.
 */
using UnityEngine;

public class BatList : MonoBehaviour {
	Bat[] bat = new Bat[9];

	// Use this for initialization
	void Start () {
		createBatList();
	}

	/// <summary>
	/// Stats follow a tier pattern: cost 3 entries raise one stat to 5, cost 10 sets all three to
	/// 5, cost 20 entries raise one stat to 15 with the others at 5, and cost 35 sets all three to
	/// 15.
	/// </summary>
	public void createBatList(){
		bat[0].type = "Regular";
		bat[0].power = 0;
		bat[0].contact = 0;
		bat[0].energy = 0;
		// Regular is the only entry with durability -1 and cost 0. Every other entry has
		// durability 30 or 40.
		bat[0].durability = -1;
		bat[0].cost = 0;

		bat[1].type = "Light";
		bat[1].power = 0;
		bat[1].contact = 0;
		bat[1].energy = 5;
		bat[1].durability = 30;
		bat[1].cost = 3;

		bat[2].type = "Wide";
		bat[2].power = 0;
		bat[2].contact = 5;
		bat[2].energy = 0;
		bat[2].durability = 30;
		bat[2].cost = 3;

		bat[3].type = "Heavy";
		bat[3].power = 5;
		bat[3].contact = 0;
		bat[3].energy = 0;
		bat[3].durability = 30;
		bat[3].cost = 3;

		bat[4].type = "Nice";
		bat[4].power = 5;
		bat[4].contact = 5;
		bat[4].energy = 5;
		bat[4].durability = 30;
		bat[4].cost = 10;

		bat[5].type = "Lean";
		bat[5].power = 5;
		bat[5].contact = 5;
		bat[5].energy = 15;
		bat[5].durability = 40;
		bat[5].cost = 20;

		bat[6].type = "Girthy";
		bat[6].power = 5;
		bat[6].contact = 15;
		bat[6].energy = 5;
		bat[6].durability = 40;
		bat[6].cost = 20;

		bat[7].type = "Big Boned";
		bat[7].power = 15;
		bat[7].contact = 5;
		bat[7].energy = 5;
		bat[7].durability = 40;
		bat[7].cost = 20;

		bat[8].type = "Decent";
		bat[8].power = 15;
		bat[8].contact = 15;
		bat[8].energy = 15;
		bat[8].durability = 40;
		bat[8].cost = 35;

	}

	/// <summary>
	/// Valid ids are 0 to 8. Any other id throws IndexOutOfRangeException, and the same bound holds
	/// for each getter below.
	/// </summary>
	public Bat getBat(int id){
		return bat [id];
	}

	public string getType(int id){
		return bat [id].type;
	}

	public int getPower(int id){
		return bat [id].power;
	}

	public int getContact(int id){
		return bat [id].contact;
	}

	public int getEnergy(int id){
		return bat [id].energy;
	}

	public int getDurability(int id){
		return bat [id].durability;
	}

	public int getCost(int id){
		return bat [id].cost;
	}
}
