/*
 * Uploads a screenshot texture and promises a string result; also provides a label for the upload.
 */
using Promises;
using UnityEngine;



public interface IScreenshotPublisher
{
	Promise<string> UploadScreenshot(Texture2D _Screenshot);

	string UploadScreenshotLabel { get; }
}
