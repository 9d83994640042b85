namespace System.Threading.Model
{
    /// <summary>
    /// A unit of work that takes products and can be stopped.
    /// </summary>
    public interface IWorker
    {
        void BeginWork(ProductInfo productInfo);
        void StopWork(WorkerStoppedCallback callback);
    }

    /// <summary>
    /// Called once a worker has stopped.
    /// </summary>
    public delegate void WorkerStoppedCallback();

    /// <summary>
    /// Called when a worker is done with a product.
    /// </summary>
    public delegate void WorkerCallback(ProductInfo productInfo);

    /// <summary>
    /// The work an ActionWorker does on a product.
    /// </summary>
    public delegate void WorkerAction(ProductInfo productInfo);

    /// <summary>
    /// The indexes of the workers of a GroupWorker that take the product.
    /// </summary>
    public delegate int[] WorkerSelection(object product);

    /// <summary>
    /// Work in progress that can be cancelled.
    /// </summary>
    public interface IAsyncInfo
    {
        void Cancel();
    }

    /// <summary>
    /// The output a product carries.
    /// </summary>
    public interface IProductOutput
    {
    }
}
