/*
 * Mirror types that Unity's JsonUtility can serialize. They carry only a uniform's id, teamId,
 * year and name, plus a collection wrapper that turns a list back into UniformData objects. Every
 * field not carried keeps its UniformData default, such as rarity Unknown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObjectPersistence
{
	[Serializable]
	public class UniformDataJson
	{
		public int id;
		public int teamId;
		public int year;
		public string name;

		public UniformDataJson() { }

		public UniformData ToUniformData()
		{
			return new UniformData()
			{
				id = id,
				name = name,
				teamId = teamId,
				year = year
			};
		}
	}

	[Serializable]
	public class UniformDataJsonCollection
	{
		public List<UniformDataJson> uniforms;

		public UniformDataJsonCollection() { }

		public List<UniformData> ToUniformDataList()
		{
			var jerseys = new List<UniformData>();
			// Requires uniforms to be non-null; the output keeps the input order.
			foreach (var u in uniforms)
			{
				jerseys.Add(u.ToUniformData());
			}

			return jerseys;
		}
	}
}
