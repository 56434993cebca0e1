// Stands in for the AssetBundle Manager sample: no asset bundles exist here, so every load finishes with no asset, as a failed load would.
using System;
using System.Collections;

namespace AssetBundles
{
	public static class AssetBundleManager
	{
		public static void SetSourceAssetBundleURL(string url)
		{
		}

		public static AssetBundleLoadOperation Initialize()
		{
			return new AssetBundleLoadOperation();
		}

		public static AssetBundleLoadOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadOperation();
		}
	}

	// A finished load: as a coroutine it ends at once, and it holds no asset.
	public class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return false; }
		public void Reset() { }
		public T GetAsset<T>() { return default(T); }
	}
}
