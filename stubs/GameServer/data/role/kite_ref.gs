{"kite_ref": ""}
