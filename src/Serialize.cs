using UnityEngine;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;

class Serialize
{
	static public string SerializeStaticClass(System.Type a_Type)
	{
		FieldInfo[] info = a_Type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
		// Field names become JSON keys. Values are read with a null target, as static fields
		// require.
		var data = info.ToDictionary(x => x.Name, x => x.GetValue(null));return JsonConvert.SerializeObject(data);
	}
}
