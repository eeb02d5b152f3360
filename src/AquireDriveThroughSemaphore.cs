/// <summary>
/// Adds nothing to BaseAquire; the constructor taking h stores it as hash.
/// </summary>
public class AquireDriveThroughSemaphore : BaseAquire {

	public AquireDriveThroughSemaphore() {
	}

	public AquireDriveThroughSemaphore(object h) : base (h) {
	}

}
