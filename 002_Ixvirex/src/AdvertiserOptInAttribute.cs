/*
 * Parameterless Unity property attribute that only marks a field and carries no data.
 */
using UnityEngine;

public class AdvertiserOptInAttribute : PropertyAttribute
{
	public AdvertiserOptInAttribute()
	{

	}
}
