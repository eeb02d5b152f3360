/// <summary>
/// Adds nothing to BaseAquire; the constructor taking h stores it as hash.
/// </summary>
public class AquireFirewallSemaphore : BaseAquire {
    
    public AquireFirewallSemaphore() {
    }

    public AquireFirewallSemaphore(object h) : base (h) {
    }

}
