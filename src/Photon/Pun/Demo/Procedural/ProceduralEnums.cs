/*
 * Every member has an explicit integer, so casting WorldSize.Large yields 128.
 */
namespace Photon.Pun.Demo.Procedural
{
	public enum ClusterSize { Small = 4, Medium = 16, Large = 64 }

	public enum WorldSize { Tiny = 16, Small = 32, Medium = 64, Large = 128 }

	public enum WorldType { Flat = 4, Standard = 8, Mountain = 16 }
}
