/*
 * Holds one untyped value, hash, set by the one-argument constructor or otherwise left null.
 */
using UnityEngine;

public class BaseAquire {

    public object hash;

    public BaseAquire (){

    }

    public BaseAquire (object h){
        hash = h;
    }

}
