using System;

namespace veldaza.ResPlayer.Model
{
       /// <summary>
       /// Each method takes a block together with a separate len, and returns a byte array.
       /// </summary>
       public interface ISecurity
       {
           /// <summary>
           /// 加密
           /// </summary>
           byte[] Encrypt(Byte[] block,int len);
           /// <summary>
           /// 解密
           /// </summary>
           byte[] Decrypt(Byte[] block, int len);
           /// <summary>
           /// 加密
           /// </summary>
           byte[] Encrypt256(Byte[] block, int len);
           /// <summary>
           /// 解密
           /// </summary>
           byte[] Decrypt256(Byte[] block, int len);
       }
}
