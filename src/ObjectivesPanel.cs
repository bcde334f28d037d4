/*
 * Fills a stadium card's objective rows: three visible rows for difficulties 0, 1 and 2, and three
 * stand-by rows that ObjectiveRow slides in when an objective is skipped. Start reads the stadium
 * ID from the parent StadiumCard and waits for the database before setting up the rows. Only
 * stadiums that the objectives database supports get rows. SetObjectivesActive reloads every row
 * and then toggles their bars and skip buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectivesPanel : MonoBehaviour
{
	//Unity controls
	#region Serialize Fields
	[SerializeField] private ObjectiveRow m_easyObjectiveRow;
	[SerializeField] private ObjectiveRow m_medObjectiveRow;
	[SerializeField] private ObjectiveRow m_hardObjectiveRow;

	[SerializeField] private ObjectiveRow m_nextEasyObjectiveRow;
	[SerializeField] private ObjectiveRow m_nextMedObjectiveRow;
	[SerializeField] private ObjectiveRow m_nextHardObjectiveRow;

	#endregion

	//Private members
	private int m_stadiumID;

	//=============================================================================
	public void SetStadiumID(int id)
	{
		m_stadiumID = id;
	}

	//Unity functions
	//=============================================================================
	void Start()
	{
		// Requires a StadiumCard on the parent; this overwrites any ID set through SetStadiumID
		// before Start ran.
		m_stadiumID = gameObject.transform.parent.GetComponent<StadiumCard>().GetStadiumID();
		StartCoroutine(PopulateDataWhenReady());
	}

	//Setup Functions and routines
	//=============================================================================
	IEnumerator PopulateDataWhenReady()
	{
		// Polls once per frame until the database reports ready.
		while (!DatabaseManager.IsReady())
		{
			yield return null;	
		}
		
		if (DatabaseManager.ObjectivesDB.IsStadiumSupported(m_stadiumID))
		{
			SetUpObjectiveRows();
		}
	}

	//Update functions
	//=============================================================================
	public void SetObjectivesActive(bool active)
	{
		// Reloading first means the rows show the latest objectives before they are revealed or
		// hidden.
		SetUpObjectiveRows();
		
		m_easyObjectiveRow.SetRowActive(active);
		m_medObjectiveRow.SetRowActive(active);
		m_hardObjectiveRow.SetRowActive(active);
		
		ShowNextObjectives(active);
	}

	public void ShowNextObjectives(bool active)
	{
		m_nextEasyObjectiveRow.SetRowActive(active);
		m_nextMedObjectiveRow.SetRowActive(active);
		m_nextHardObjectiveRow.SetRowActive(active);
	}

	//=============================================================================
	private void SetUpObjectiveRows()
	{
		if (DatabaseManager.ObjectivesDB.IsStadiumSupported(m_stadiumID))
		{
			//Setup objectives
			m_easyObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(0, m_stadiumID));
			m_medObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(1, m_stadiumID));
			m_hardObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(2, m_stadiumID));
			
			//Setup next objectives
			m_nextEasyObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(0, m_stadiumID));
			m_nextMedObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(1, m_stadiumID));
			m_nextHardObjectiveRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(2, m_stadiumID));
		}		
	}

	//=============================================================================
}
