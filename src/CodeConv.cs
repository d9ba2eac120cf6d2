/*
 * Converts JIS text, which switches character sets with escape sequences, into Shift_JIS bytes.
 * jis2sjis resets the shared state and then hands each escape to codekae and its helpers. They
 * choose a mode routine from the bytes after ESC. That routine converts or copies input until it
 * meets ESC, NUL, the end of input or, in most modes, a line break, and it returns with jiscount
 * on the byte where it stopped. The output in ms, the position, the byte registers ken to ken5 and
 * the mode marker d are all static fields, so the routines pass data through them instead of
 * parameters, and two conversions must not run at once. Text before the first escape is copied as
 * single bytes.
 */
using System;
using System.Linq;
using System.IO;

namespace jp
{
    /// <summary>
    /// JIS⇒Shift_JIS文字コード変換
    /// </summary>
    public static class CodeConv
    {
        static byte[] from;
        static MemoryStream ms;

        /// <summary>
        /// jiscount is the index of the input byte last read; every routine increments it before
        /// reading.
        /// </summary>
        static long jiscount = 0, sjiscount = 0;
        /// <summary>
        /// Mode marker: jis21 and jis22 set 2 or 3 on entry and 7 or 8 once they read a first byte,
        /// shinjis sets 1 and 6, and the single-byte modes set 4. kaigyo2 compares it with 6.
        /// </summary>
        static int d = 0;
        static byte ken = 0;
        static byte ken1 = 0;
        static byte ken2 = 0;
        static byte ken3 = 0;
        static byte ken4 = 0;
        static byte ken5 = 0;
        static int fromLength;

        /// <summary>
        /// Entry ken minus 0x20 holds the Shift_JIS pair for input byte ken, with the lead byte in
        /// the high 8 bits.
        /// </summary>
        static int[] ISO88591 = {
    0x8541,0x8542,0x8191,0x8192,0x8543,0x818F,0x8544,0x8198,0x814E,0x8545,
    0x8546,0x8547,0x81CA,0x8548,0x8549,0x854A,0x818B,0x817D,0x854B,0x854C,
    0x814C,0x83CA,0x81F7,0x854D,0x854E,0x854F,0x8550,0x8551,0x8552,0x8553,
    0x8554,0x8555,0x8556,0x8557,0x8558,0x8559,0x855A,0x855B,0x855C,0x855D,
    0x855E,0x855F,0x8560,0x8561,0x8562,0x8563,0x8564,0x8565,0x8566,0x8567,
    0x8568,0x8569,0x856A,0x856B,0x856C,0x817E,0x856D,0x856E,0x856F,0x8570,
    0x8571,0x8572,0x8573,0x8574,0x8575,0x8576,0x8577,0x8578,0x8579,0x857A,
    0x857B,0x857C,0x857D,0x857E,0x8580,0x8581,0x8582,0x8583,0x8584,0x8585,
    0x8586,0x8587,0x8588,0x8589,0x858A,0x858B,0x858C,0x8180,0x858D,0x858E,
    0x858F,0x8590,0x8591,0x8592,0x8593,0x8594};

        /// <summary>
        /// Laid out like ISO88591; an entry of zero produces two zero bytes.
        /// </summary>
        static int[] ISO88597 = {
    0x8541,0x0865,0x8166,0x0892,0x0000,0x0000,0x8544,0x8198,0x084C,0x8545,
    0x0000,0x8547,0x81CA,0x8548,0x0000,0x095C,0x818B,0x817D,0x854B,0x854C,
    0x084C,0x0000,0x0000,0x854D,0x0855,0x0000,0x8553,0x0000,0x0000,0x0000,
    0x839F,0x83A0,0x83A1,0x83A2,0x83A3,0x83A4,0x83A5,0x83A6,0x83A7,0x83A8,
    0x83A9,0x83AA,0x83AB,0x83AC,0x83AD,0x83AE,0x83AF,0x0000,0x83B0,0x83B1,
    0x83B2,0x83B3,0x83B4,0x83B5,0x83B6,0x0000,0x0000,0x0000,0x0000,0x0000,
    0x0000,0x0000,0x83BF,0x83C0,0x83C1,0x83C2,0x83C3,0x83C4,0x83C5,0x83C6,
    0x83C7,0x83C8,0x83C9,0x83CA,0x83CB,0x83CC,0x83CD,0x83CE,0x83CF,0x83D7,
    0x83D0,0x83D1,0x83D2,0x83D3,0x83D4,0x83D5,0x83D6,0x0000,0x0000,0x0000,
    0x0000,0x0000};

        /// <summary>
        /// JIS⇒Shift_JIS文字コード変換
        /// </summary>
        /// <param name="froms">JIS文字列</param>
        /// <returns>Shift_JIS文字列</returns>
        public static byte[] jis2sjis(byte[] froms )
        {
            // Every static field is reset, because the previous call leaves its position and
            // registers behind.
            from = froms;
            jiscount = 0;
            sjiscount = 0;
            d = 0;
            ken = ken1 = ken2 = ken3 = ken4 = ken5 = 0;
            
            fromLength = from.Length;
            
            ms = new MemoryStream();
                   
            // The called routines walk the input up to the next escape and return there; each
            // turn of this loop dispatches one escape, so a switch does not nest the calls deeper.
            while (jiscount < from.Length)
            {
                ken = from[jiscount];
                if (from[jiscount] == 0x1b)
                {
                    codekae();
                }
                else if (from[jiscount] == 0x00)
                {
                    // A NUL ends the conversion, so an input that starts with NUL gives an empty
                    // array.
                    break;
                }
                else
                {
                    // romaji increments before it reads, so stepping back makes it start with this
                    // byte rather than the one after it.
                    jiscount--;
                    romaji();
                }
                // Each routine returns with jiscount on the byte that stopped it, so the loop goes
                // on only when that byte is another ESC; at the end of input or at a NUL it stops.
                if (jiscount >= from.Length || from[jiscount] != 0x1b)
                {
                    break;
                }
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Handles ESC $: B and @ go to shinjis, ( O and ( Q go to jis21, ( P goes to jis22 and ( D
        /// goes to hojokan. An unknown final byte is dropped, because romaji steps past it, and the
        /// bytes after it are copied as single bytes.
        /// </summary>
        private static void codekae1()
        {
            jiscount++;
            if(jiscount >= from.Length ){return;}
            ken = from[jiscount];
            if (ken == 'B')
            {
                shinjis();
            }
            else if (ken == '@')
            {
                shinjis();
            }
            else if (ken == '(')
            {
                jiscount++;
                if(jiscount >= from.Length ){return;}
                ken = from[jiscount];
                if (ken == 'O')
                {
                    jis21();
                }
                else if (ken == 'P')
                {
                    jis22();
                }
                else if (ken == 'Q')
                {
                    jis21();
                }
                else if (ken == 'D')
                {
                    hojokan();
                }
                else
                {
                    romaji();
                }
            }
            else
            {
                romaji();
            }
        }

        private static void codekae2()
        {
            jiscount++;
            if(jiscount >= from.Length ){return;}
            ken = from[jiscount];
            if (ken=='J' || ken=='H') {
                romaji();
            }else if(ken=='I') {
                kana();
            }else{
                romaji();
            }
        }
        
        /// <summary>
        /// ESC &amp; @ goes to shinjis; if another escape follows at once, shinjis returns on it
        /// and the main loop dispatches that one.
        /// </summary>
        private static void codekae3() 
        {
            jiscount++;
            if(jiscount >= from.Length ){return;}
            ken = from[jiscount];
            if(ken=='@') {
                shinjis();
            }else{
                romaji();
            }
        }

        /// <summary>
        /// ESC . A and ESC . F select the two table-driven single-byte modes.
        /// </summary>
        private static void codekae4()
        {
            jiscount++;
            if(jiscount >= from.Length ){return;}
            ken = from[jiscount];
            if(ken=='A') {
                iso88591();
            }else if(ken=='F') {
                iso88597();
            }else{
                romaji();
            }
        }

        /// <summary>
        /// Entered with jiscount on ESC. A NUL right after it returns with jiscount on the NUL,
        /// which then ends the main loop; an ESC as the last byte returns with jiscount past the
        /// end.
        /// </summary>
        private static void codekae() 
        {
            jiscount++;
            if(jiscount >= from.Length ){return;}
            ken = from[jiscount];
            if (ken == 0x00)
            {
                return;
            }
            else if(ken=='$') {
                codekae1();
            }else if( ken =='(' ) {
            	codekae2();
            }else if( ken=='&' ) {
                codekae3();
            }else if( ken=='K' ) {
                nec();
            }else if( ken=='.' ) {
                codekae4();
            }else {
            	romaji();
            }
        }

        /// <summary>
        /// Copies bytes unchanged until ESC or NUL, leaving jiscount on that byte, while SO hands
        /// the rest to siso. The bound is one short of fromLength because each read comes after the
        /// increment.
        /// </summary>
        private static void romaji() 
        {
            while (jiscount < fromLength - 1)
            {
                jiscount++;
                ken = from[jiscount];
                if(ken== 0x1b ){
                    return;
                }else if (ken == 0x00){
                    return;
                }
                else if (ken == 0x0e){
                    siso();
                    return;
                }else{
                    ms.WriteByte(ken);
                    sjiscount++;
                }
            }
        }

        /// <summary>
        /// Used when the first byte of a pair is SO: the byte after it gets its high bit set and is
        /// written alone, so 0x31 becomes 0xB1, and then pair reading resumes.
        /// </summary>
        private static void shinjispre() 
        {
            ken3 = (byte)(ken2 | 0x80);
            ms.WriteByte(ken3);
            sjiscount++;
            shinjis();
        }
        
        private static void shinjis()
        {
            while( jiscount< fromLength - 1) {
                jiscount++;
                d = 1;
                ken1 = from[jiscount];
                if(ken1==0x00){return;}
                else if(ken1==0x1b){
                    return;
                }else if(ken1==0x0a || ken1==0x0d){
                    // A line break ends the two-byte text, as kaigyo does in the other modes.
                    ms.WriteByte(ken1);
                    sjiscount++;
                    romaji();
                    return;
                }
                // A first byte at the very end has no partner and is dropped.
                jiscount++;
                if(jiscount>= from.Length)
                {
                    return;
                }
                ken2 = from[jiscount];
                if( ken1==0x0e ) {
                	shinjispre();
                	return;
                }else{
                  d = 6;
                  if(ken2==0x0a || ken2==0x0d) {
                  	ms.WriteByte(ken2);
                  	sjiscount++;
                  	romaji();
                  	return;
                  }
                  // JIS bytes 0x21 to 0x7E become rows and cells 1 to 94. Odd rows give the lead
                  // (row+0x101)/2 and the trail cell+0x3F, or cell+0x40 from 0x40 up so that 0x7F
                  // is skipped. Even rows share the lead of the row before and use cell+0x9E. Rows
                  // past 0x3E add 0x181, so their leads start at 0xE0. For JIS 0x30 0x21 the row
                  // is 0x10, the lead is 0x111/2 = 0x88 and the trail is 0x01+0x9E = 0x9F.
                  ken1  -= 0x20;
                  ken2  -= 0x20;
                  if(ken1 <= 0x3e){
                    ken3  = (byte)((ken1 + 0x101 )/2);
                  }else{
                    ken3  = (byte)((ken1 + 0x181 )/2);
                  }
                  if( (ken1 & 0x01)==0x01 ) {
                    if(ken2<=0x3f) {
                      ken4  = (byte)(ken2 + 0x3f );
                    }else{
  	                  ken4  = (byte)(ken2 + 0x40 );
                    }
                  }else{
                    ken4  = (byte)(ken2 + 0x9e );
                  }
                  ms.WriteByte(ken3);
                  sjiscount++;
                  ms.WriteByte(ken4);
                  sjiscount++;
                }
            }

        }

        /// <summary>
        /// Converts pairs with the same arithmetic as shinjis, but a line break in either byte goes
        /// through kaigyo.
        /// </summary>
        private static void jis21()
        {
            d = 2;
            while( jiscount < fromLength - 1) {
                jiscount++;
                ken1 = from[jiscount];
                if(ken1==0x00){return;}
                else if(ken1==0x1b) {
                    return;
                }else if(ken1==0x0a || ken1==0x0d) {
                    kaigyo();
                    return;
                }else{
                    d = 7;
                	jiscount++;
                    if(jiscount >= from.Length ){return;}
                    ken2 = from[jiscount];
                    // A line break as the second byte ends the line; the lone first byte is dropped.
                    if(ken2==0x0a || ken2==0x0d) {
                        ken1 = ken2;
                        kaigyo();
                        return;
                    }else{
                        ken1  -= 0x20;
                        ken2  -= 0x20;
                        if(ken1 <= 0x3e){
                            ken3  = (byte)Math.Floor((ken1 + 0x101 )/2.0 );
                        }else{
                            ken3  = (byte)Math.Floor((ken1 + 0x181 )/2.0 );
                        }
                        if( (ken1 & 0x01)==0x01 ) {
                            if(ken2<=0x3f) {
                                ken4  = (byte)(ken2 + 0x3f );
                            }else{
                                ken4  = (byte)(ken2 + 0x40 );
                            }
                        }else{
                            ken4  = (byte)(ken2 + 0x9e );
                        }

                        ms.WriteByte(ken3);
                        sjiscount++;
                        ms.WriteByte(ken4);
                        sjiscount++;
                    }
                }            	

            }
        }

        /// <summary>
        /// Reads pairs like jis21 but maps rows into a different range of lead bytes.
        /// </summary>
        private static void jis22()
        {
            d = 3;
            while( jiscount < fromLength - 1) {
                jiscount++;
                ken1 = from[jiscount];
                if(ken1==0x00){return;}
                else if(ken1==0x1b) {
                    return;
                }else if(ken1==0x0a || ken1==0x0d) {
                    kaigyo();
                    return;
                }else{
                    d = 8;
                    jiscount++;
                    if(jiscount >= from.Length ){return;}
                    ken2 = from[jiscount];
                    ken1  -= 0x20;
                    ken2  -= 0x20;
                    // Rows up to 0x4D use (row+0x1DF)/2 minus 3 for every full 8 rows. Row 1 gives
                    // lead 0xF0 and, being odd, trail cell+0x3F. Row 8 gives (8+0x1DF)/2 = 0xF3
                    // minus 3, which is 0xF0 again, with trail cell+0x9E. Higher rows use
                    // (row+0x19B)/2, so row 0x4E gives 0xF4.
                    if(ken1 <= 0x4d){
                        double dk3 = Math.Floor((ken1 + 0x1df )/2.0);
                        double dl3 = Math.Floor(ken1 / 8.0 );
                        ken3  = (byte)(dk3 - dl3 * 3 );
                    }else{
                        ken3  = (byte)(Math.Floor((ken1 + 0x19b )/2.0) );
                    }
                    if( (ken1 & 0x01)==0x01 ) {
                        if(ken2<=0x3f) {
                            ken4  = (byte)(ken2 + 0x3f );
                        }else{
                            ken4  = (byte)(ken2 + 0x40 );
                        }
                    }else{
                        ken4  = (byte)(ken2 + 0x9e );
                    }
                    ms.WriteByte(ken3);
                    sjiscount++;
                    ms.WriteByte(ken4);
                    sjiscount++;
                }            	

            }
        }

        /// <summary>
        /// Called with jiscount on a line break that is held in ken1. Unless the byte before it is
        /// '!', the break is written and copying goes on as single bytes, so a line break leaves
        /// these modes.
        /// </summary>
        private static void kaigyo()
        {
            ken5 = from[jiscount-1];
            if(ken5=='!') {
                kaigyo2();
            }else{
                ms.WriteByte(ken1);
                sjiscount++;
                romaji();
            }
        }
        private static void kaigyo2() 
        {
            // d is below 6 in the single-byte modes, and in jis21 or jis22 before they read a
            // first byte; only then is the byte two places before the break written.
            if(d<6) {
                ken1 = from[jiscount - 2];
                ms.WriteByte(ken1);
                sjiscount -= 2; 
            }
            // jiscount still points at the line break, so romaji goes on from the byte after it.
            ken5 = from[jiscount];
            if(ken5=='!') {
                kaigyo2();
            }else{
                ms.WriteByte(ken1);
                sjiscount++;
                romaji();
            }
        }

        /// <summary>
        /// Between SO and SI, each byte below 0x80 gets 0x80 added, so 0x31 is written as 0xB1,
        /// while bytes at 0x80 or above pass unchanged. SI goes back to romaji.
        /// </summary>
        private static void siso() 
        {
            while(jiscount < fromLength - 1) {
                jiscount++;
                ken = from[jiscount];
                if(ken==0x00) {return;}
                else if(ken==0x1b){
            	    return;
                }else if(ken==0x0f){
                    romaji();
                    return;
                }else{
                    if(ken<0x80) {
                        ken += 128;
                    }
                    ms.WriteByte(ken);
                    sjiscount++;
                }
            }
        }
        
        /// <summary>
        /// Printable bytes 0x20 to 0x7E become pairs from ISO88591, high byte first. Control bytes
        /// below 0x20 other than line breaks pass through, and bytes from 0x7F up are skipped
        /// without output.
        /// </summary>
        private static void iso88591()
        {
            d = 4;
            while(jiscount < fromLength - 1) {
                jiscount++;
                ken = from[jiscount];
                if(ken==0x00) {return;}
                else if(ken==0x1b) {
                    return;
                }else if(ken==0x0a || ken==0x0d){
                    ken1 = ken;
                    kaigyo();
                    return;
                }else if(ken>=0x20 && ken<0x7f){
                    ken1 = (byte)((ISO88591[ken-0x20] & 0xff00 )/0x100);
                    ms.WriteByte(ken1);
                    sjiscount++;
                    ken2 = (byte)(ISO88591[ken-0x20] & 0x00ff );
                    ms.WriteByte(ken2);
                    sjiscount++;
                }else if(ken<0x20) {
                    ms.WriteByte(ken);
                    sjiscount++;
                }
            }            	
        }

        /// <summary>
        /// Works like iso88591 but takes its pairs from ISO88597.
        /// </summary>
        private static void iso88597()
        {
            d = 4;
            while(jiscount < fromLength - 1) {
                jiscount++;
                ken = from[jiscount];
                if(ken==0x00) { return; }
                else if(ken==0x1b) {
                    return;
                }else if(ken==0x0a || ken==0x0d){
                    ken1 = ken;
                    kaigyo();
                    return;
                }else if(ken>=0x20 && ken<0x7f){
                    ken1 = (byte)((ISO88597[ken-0x20] & 0xff00 )/0x100);
                    ms.WriteByte(ken1);
                    sjiscount++;
                    ken2 = (byte)(ISO88597[ken-0x20] & 0x00ff );
                    ms.WriteByte(ken2);
                    sjiscount++;
                }else if(ken<0x20) {
                    ms.WriteByte(ken);
                    sjiscount++;
                }
            }
        } 

	    /// <summary>
	    /// Bytes below 0x90 get 128 added, so 0x21 becomes 0xA1, and higher bytes pass unchanged. A
	    /// line break goes through kaigyo.
	    /// </summary>
	    private static void kana()
        {
            d = 4;
            while(jiscount < fromLength - 1) {
                jiscount++;
                ken = from[jiscount];
                if(ken==0x00) { return; }
                else if(ken==0x1b) {
        	        return;
                }else if(ken==0x0a || ken==0x0d){
                    ken1 = ken;
        	        kaigyo();
        	        return;
                }else{
                    if(ken<0x90) {
                        ken += 128;
                    }
                    ms.WriteByte(ken);
                    sjiscount++;
                }
            }
        }


        /// <summary>
        /// Text in this mode is copied byte for byte, exactly as romaji does.
        /// </summary>
        private static void hojokan()
        {
            romaji();
        }

        /// <summary>
        /// Text after ESC K is read as pairs in the same way as in shinjis.
        /// </summary>
        private static void nec() 
        {
            shinjis();
        }
    
    }    
}
