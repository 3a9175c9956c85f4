using System.Runtime.InteropServices;
using KNmDemanBD;
using Xunit;

namespace KNmDemanBD.Tests
{
    public class KNmDemanTests
    {
        [Fact]
        public void CallBeforeSetAppserverReachesCallerAsComException()
        {
            IKNmDeman deman = new KNmDeman();
            Assert.Throws<COMException>(() => deman.BuscarFechaServidor());
        }
    }
}
