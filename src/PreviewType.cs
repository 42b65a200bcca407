/// <summary>
/// Whether something shows outside preview, in both, or only in preview.
/// </summary>
public enum PreviewType
{
	notPreview,
	both,
	previewOnly
};
