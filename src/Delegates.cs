/*
 * Callback signatures for key interception, column-based item comparison and sorting, tile actions
 * and plain notifications; the interceptor's ref flag lets a handler mark a key as consumed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public delegate void KeyInterceptHandler(Keys key, ref bool handled);

public delegate void KeyPressedHandler(Keys key);

public delegate int ItemCompareHandler(int column, ColumnContext context, [In] ItemData item);

public delegate int NativeSortHandler(int column, IntPtr first, IntPtr second);

public delegate int ItemSortHandler(int column, ColumnContext context, [In] ItemDataRef item);

public delegate void ItemActionHandler(LaunchTile tile);

public delegate void SimpleCallback();
