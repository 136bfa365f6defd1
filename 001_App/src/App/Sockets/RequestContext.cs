/*
 * Groups a RequestBuffer, created anew for each instance, with a private count and eleven private
 * text fields.
 */
using System;

namespace App.Sockets
{
    class RequestContext
    {
        RequestBuffer buffer = new RequestBuffer();
        int count;
        String text1;
        String text2;
        String text3;
        String text4;
        String text5;
        String text6;
        String text7;
        String text8;
        String text9;
        String text10;
        String text11;
    }
}
