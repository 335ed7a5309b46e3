/*
 * Holds two values of independent types together as a mutable value type whose hash code combines
 * the hashes of both parts.
 */
namespace Norrano.EasyTune.GraphicsCard.Collections
{
    public struct Pair<F , S>
	{
	    private F first;
	    private S second;
	    
	    public Pair(F first , S second)
	    {
	        this.first = first;
	        this.second = second;
	    }
	    
	    public F First
	    {
	        get
	        {
	            return this.first;
	        }
	        set
	        {
	            this.first = value;
	        }
	    }
	    
	    public S Second
	    {
	        get
	        {
	            return this.second;
	        }
	        set
	        {
	            this.second = value;
	        }
	    }
	    
	    /// <summary>
	    /// A null part counts as 0 and the two hashes are XORed, so (a, b) and (b, a) hash alike
	    /// when both types match, and two equal parts hash to 0.
	    /// </summary>
	    public override int GetHashCode()
        {
            int fir = (first != null)?first.GetHashCode() : 0 ;
            int sec = (second != null)?second.GetHashCode() : 0;
            
            return (fir ^ sec);
        }
	}
}
