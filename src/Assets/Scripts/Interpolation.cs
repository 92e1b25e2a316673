namespace Assets.Scripts {
	/// <summary>
	/// Maps a progress value from 0..1 to an eased value.
	/// </summary>
	public interface Interpolation {
		float apply(float f);
	}
}
