/*
 * Guides the player through a list of tutorial sensors in order, opening one at a time and ending
 * the step after the last is reached.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class MoveToLocation : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;
		[SerializeField, Tooltip("編號從1開始")] 
		int[] m_SensorIndexes = new int[0];

		TutorialStageManager mManager;
		TutorialSensor mTargetSensor;
		
		bool mIsCompleted;
		int mArrayIndex;
	
		void Awake()
		{
			mManager = TutorialStageManager.Instance;
		}

		void OnEnable()
		{
			mIsCompleted = false;
			mArrayIndex = 0;
			
			mManager.Event_Detected += Event_Detected;
			
			// Reads element 0, so m_SensorIndexes needs at least one entry.
			OpenNextSensor();
		}

		void OnDisable()
		{
			if (mManager != null)
				mManager.Event_Detected -= Event_Detected;
		}
		
		void OpenNextSensor()
		{
			int sensorIndex = m_SensorIndexes[mArrayIndex];
			mTargetSensor = mManager.GetSensor(sensorIndex);
			
			mManager.OpenSensor(sensorIndex);
		}

		void Event_Detected(TutorialSensor _sensor)
		{
			// Other sensors are ignored; with [2, 5], reaching 2 opens 5, and reaching 5 closes
			// all sensors and ends the step.
			if(_sensor == mTargetSensor && !mIsCompleted)
			{
				mManager.CloseSensor(m_SensorIndexes[mArrayIndex]);
				
				mArrayIndex += 1;
				if (mArrayIndex >= m_SensorIndexes.Length)
				{
					mIsCompleted = true;
					mManager.CloseAllSensors();
					
					m_Main.StepEnd();
				}
				else
					OpenNextSensor();
			}
		}
	}
}
