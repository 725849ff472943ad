/*
 * Checks that ConnectTcp on an AxFenriNor control never placed on a form throws
 * AxHost.InvalidActiveXStateException.
 */
using System.Windows.Forms;
using Xunit;

namespace Renvaren.Tests.AxFenriNor
{
    public class AxFenriNorTests
    {
        [Fact]
        public void CallWithoutAttachedControlThrowsInvalidActiveXState()
        {
            using (var control = new global::AxFenriNor.AxFenriNor())
            {
                Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.ConnectTcp("localhost", 9100));
            }
        }
    }
}
