/*
 * Declares a YouTube service contract: setup, loading a URL, thumbnail downloads, creation checks,
 * teardown and implementation access.
 */
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public interface IPsdkYouTube: IPsdkService
	{
		bool Setup();
		bool LoadYouTube(string url);
        void DownloadThumbnail(string videoId, string srcPath, string dstPath);
        bool IsCreated();
        void DestroyYouTube();
		IPsdkYouTube GetImplementation();
	}
}
