namespace MallMiniGame
{
	/*
	 * Object handed out by the PoolManager: RepoolObject gives it back to the pool (AddObjectInPool)
	 * and puts it out of the way until it is requested again
	 */
	public interface IPoolableObject
	{
		void RepoolObject();
	}
}
