/// <summary>
/// Registration outcome, telling only whether the image was uploaded.
/// </summary>
public class RegistrationResult
{
	public bool imageUploaded;

	public RegistrationResult(bool imageUploaded)
	{
		this.imageUploaded = imageUploaded;
	}
}
