/*
 * Collects a type's fields of every visibility, static and instance, reads each one with a null
 * target, and serializes the resulting name-to-value map with Json.NET.
 */
using UnityEngine;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;

class Serialize
{
	static public string SerializeStaticClass(System.Type type)
	{
		FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
		var data = fields.ToDictionary(x => x.Name, x => x.GetValue(null));return JsonConvert.SerializeObject(data);
	}
}
