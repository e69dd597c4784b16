using System;
using System.Windows;

namespace IxvoRo
{
    public partial class App : Application
    {
    }
}
