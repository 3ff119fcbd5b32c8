{"kite_001_ref": ""}
