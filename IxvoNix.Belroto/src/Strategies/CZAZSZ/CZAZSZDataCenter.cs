/*
 * Groups the CZAZSZ file, SD-card and synthetic-data strategies behind IDataCenter; the
 * constructor creates one instance of each, and the getter-only properties keep those instances
 * for the object's lifetime.
 */
using IxvoNix.Belroto.Strategies.Interfaces;

namespace IxvoNix.Belroto.Strategies.CZAZSZ
{
    public class CZAZSZDataCenter : IDataCenter
    {
        public IFileStrategy FileStrategy { get; }
        public ISDCardStrategy SDCardStrategy { get; }
        public IGenerator GenerationStrategy { get; }

        public CZAZSZDataCenter()
        {
            this.FileStrategy = new CZAZSZFileStrategy();
            this.SDCardStrategy = new CZAZSZSDCardStrategy();
            this.GenerationStrategy = new CZAZSZGeneratorStrategy();
        }
    }

}
