using System;

namespace jp
{
    /// <summary>
    /// Asks for the PGP passphrase; the same dialog as Passworddi under its own title.
    /// </summary>
    public class PGPPassword : Passworddi
    {
        public PGPPassword()
        {
            this.Text = "PGPパスフレーズ入力";
        }
    }
}
