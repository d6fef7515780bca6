/*
 * Credits panel that uses BaseUI's show, hide and button handling unchanged.
 */
using UnityEngine;

namespace ellerix{
public class CreditUI : BaseUI {
}
}
