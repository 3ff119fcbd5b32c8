{"ace_ref": ""}
